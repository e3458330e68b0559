namespace com.fennozo.CRSGlobals.Models
{
    /// <summary>
    /// Represents a model year for a vehicle.
    /// Stores the start and end years, optional months, and a UK-specific identifier.
    /// </summary>
    public sealed record ModelYear
    {
        /// <summary>
        /// Start year of the model.
        /// </summary>
        public uint ModelYearStart { get; init; }

        /// <summary>
        /// End year of the model.
        /// </summary>
        public uint ModelYearEnd { get; init; }

        /// <summary>
        /// Start month of the model.
        /// </summary>
        public uint ModelMonthStart { get; init; }

        /// <summary>
        /// End month of the model.
        /// </summary>
        public uint? ModelMonthEnd { get; init; }

        /// <summary>
        /// UK identifier for the model year.
        /// </summary>
        public string UkIdentifier { get; init; }

        /// <summary>
        /// Indicates whether to show the UK identifier in the string representation.
        /// </summary>
        public bool ShowModelUkModelYearIdentifier { get; init; }

        /// <summary>
        /// Constructor to initialize all properties.
        /// </summary>
        public ModelYear(uint ModelYearStart, uint ModelYearEnd, uint ModelMonthStart, uint? ModelMonthEnd, string UkIdentifier)
        {
            // ShowModelUkModelYearIdentifier is not a constructor argument and stays false unless
            // set in an object initializer, e.g. new ModelYear(...) {
            // ShowModelUkModelYearIdentifier = true }.
            this.ModelYearStart = ModelYearStart;
            this.ModelYearEnd = ModelYearEnd;
            this.ModelMonthStart = ModelMonthStart;
            this.ModelMonthEnd = ModelMonthEnd;
            this.UkIdentifier = UkIdentifier;
        }

        /// <summary>
        /// Returns a string representation of the ModelYear.
        /// Displays start and end years, and optionally the UK identifier if set.
        /// </summary>
        public override string ToString()
        {
            // The UK identifier is only appended when the flag is set and the start year is
            // non-zero.
            if (ShowModelUkModelYearIdentifier && ModelYearStart > 0)
            {
                // Lifted comparison: a null end month makes this false and falls to the next
                // branch, while an end month of 0 matches neither branch and gets the plain form.
                if (ModelMonthEnd > 0)
                {
                    return $"{this.ModelYearStart:G}-{this.ModelYearEnd:G}  {this.UkIdentifier}";
                }
                else if (!ModelMonthEnd.HasValue)
                {
                    return $"{this.ModelYearStart:G}-{this.ModelYearEnd:G}  {this.UkIdentifier}";
                }
            }
            // Start 2015 and end 2020 give "2015-2020"; the identifier forms add two spaces and
            // the identifier after it.
            return $"{this.ModelYearStart:G}-{this.ModelYearEnd:G}";
        }

        /// <summary>
        /// Deconstructs the ModelYear instance into its individual property components.
        /// </summary>
        /// <param name="ModelYearStart">Output parameter receiving the model year start.</param>
        /// <param name="ModelYearEnd">Output parameter receiving the model year end.</param>
        /// <param name="ModelMonthStart">Output parameter receiving the model month start.</param>
        /// <param name="ModelMonthEnd">Output parameter receiving the model month end.</param>
        /// <param name="UkIdentifier">Output parameter receiving the UK identifier.</param>
        public void Deconstruct(out uint ModelYearStart, out uint ModelYearEnd, out uint ModelMonthStart, out uint? ModelMonthEnd, out string UkIdentifier)
        {
            // Only the five constructor values are produced; the display flag is not part of the
            // deconstruction.
            ModelYearStart = this.ModelYearStart;
            ModelYearEnd = this.ModelYearEnd;
            ModelMonthStart = this.ModelMonthStart;
            ModelMonthEnd = this.ModelMonthEnd;
            UkIdentifier = this.UkIdentifier;
        }
    }
}
