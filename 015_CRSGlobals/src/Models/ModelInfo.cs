using System.Diagnostics.CodeAnalysis;

namespace com.fennozo.CRSGlobals.Models
{
    /// <summary>
    /// Represents a model information for a vehicle.
    /// </summary>
    public sealed record ModelInfo
    {
        /// <summary>
        /// Gets or sets the name of the model information.
        /// Required property initialized at creation time.
        /// </summary>
        public required string ModelInfoName { get; set; }

        /// <summary>
        /// Returns the model name as a string representation.
        /// </summary>
        public override string ToString() => ModelInfoName;

        /// <summary>
        /// Initializes a new, empty instance of the <see cref="ModelInfo"/> class.
        /// </summary>
        public ModelInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelInfo"/> class with the specified name.
        /// </summary>
        /// <param name="modelInfoName">The model information name to set.</param>
        [SetsRequiredMembers]
        public ModelInfo(string modelInfoName) : this()
        {
            // This assignment is what makes the SetsRequiredMembers attribute hold, so callers may
            // skip the object initializer; a null name is stored as given.
            this.ModelInfoName = modelInfoName;
        }
    }

}
