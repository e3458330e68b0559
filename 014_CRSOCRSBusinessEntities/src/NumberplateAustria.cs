/*
 * Pairs a region with a registration, both required to be non-null at construction, and formats
 * them as one display string.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    using System;

    public class NumberplateAustria
    {
        public NumberplateAustria(string region, string registration)
        {
            Region = region ?? throw new ArgumentNullException(nameof(region));
            Registration = registration ?? throw new ArgumentNullException(nameof(registration));
        }

        public string Region { get; }

        public string Registration { get; }

        /// <summary>
        /// An empty or whitespace region gives only the registration; otherwise, for example,
        /// region "W" and registration "12345A" give "W 12345A".
        /// </summary>
        public override string ToString()
        {
            return !string.IsNullOrWhiteSpace(Region)
                ? $"{Region} {Registration}"
                : Registration;
        }
    }
}
