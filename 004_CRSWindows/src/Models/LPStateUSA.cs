/*
 * Pairs a US state abbreviation with its full name and exposes a fixed table of entries that also
 * includes DC and Puerto Rico. Values are set only in the constructor, and ToString returns the
 * full name for display.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public sealed class LPStateUSA
    {
        /// <summary>
        /// These fields are only assigned in the constructor and have no setters, so an entry does
        /// not change after creation.
        /// </summary>
        private string _lpStateAbbreviation;
        private string _lpStateFullName;

        public string StateAbbreviation => _lpStateAbbreviation;

        public string StateFullName => _lpStateFullName;

        /// <summary>
        /// Expression-bodied, so each read allocates a new list of 52 entries; read it once into a
        /// local when looping over it or searching it repeatedly.
        /// </summary>
        public static IReadOnlyList<LPStateUSA> StateList =>
        [
            new("AK", "Alaska"),
            new("AL", "Alabama"),
            new("AR", "Arkansas"),
            new("AZ", "Arizona"),
            new("CA", "California"),
            new("CO", "Colorado"),
            new("CT", "Connecticut"),
            new("DC", "District of Columbia"),
            new("DE", "Delaware"),
            new("FL", "Florida"),
            new("GA", "Georgia"),
            new("HI", "Hawaii"),
            new("IA", "Iowa"),
            new("ID", "Idaho"),
            new("IL", "Illinois"),
            new("IN", "Indiana"),
            new("KS", "Kansas"),
            new("KY", "Kentucky"),
            new("LA", "Louisiana"),
            new("MA", "Massachusetts"),
            new("ME", "Maine"),
            new("MD", "Maryland"),
            new("MI", "Michigan"),
            new("MN", "Minnesota"),
            new("MO", "Missouri"),
            new("MS", "Mississippi"),
            new("MT", "Montana"),
            new("NC", "North Carolina"),
            new("ND", "North Dakota"),
            new("NE", "Nebraska"),
            new("NH", "New Hampshire"),
            new("NJ", "New Jersey"),
            new("NM", "New Mexico"),
            new("NV", "Nevada"),
            new("NY", "New York"),
            new("OH", "Ohio"),
            new("OK", "Oklahoma"),
            new("OR", "Oregon"),
            new("PA", "Pennsylvania"),
            new("PR", "Puerto Rico"),
            new("RI", "Rhode Island"),
            new("SC", "South Carolina"),
            new("SD", "South Dakota"),
            new("TN", "Tennessee"),
            new("TX", "Texas"),
            new("UT", "Utah"),
            new("VA", "Virginia"),
            new("VT", "Vermont"),
            new("WA", "Washington"),
            new("WI", "Wisconsin"),
            new("WV", "West Virginia"),
            new("WY", "Wyoming")
        ];

        /// <summary>
        /// Takes the values as given, with no check for null, empty or duplicate abbreviations.
        /// </summary>
        public LPStateUSA(string abbr, string fullname)
        {
            _lpStateAbbreviation = abbr;
            _lpStateFullName = fullname;
        }

        public override string ToString()
        {
            // Lets bound lists show "New York" rather than "NY" without a display-member setting.
            return _lpStateFullName;
        }
    }
}
