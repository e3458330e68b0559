/*
 * Immutable criteria for a software update query, fixed at construction and printed on one line by
 * ToString.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class SoftwareUpdateFilter
    {
        public SoftwareUpdateFilter(string oS, string oSVersionNumber, string buildType, string softwareVersion)
        {
            OS = oS;
            // Kept exactly as passed; unlike ConfigFilter, no ".0" is appended to a
            // single-character OS version.
            OSVersionNumber = oSVersionNumber;
            BuildType = buildType;
            SoftwareVersion = softwareVersion;
        }

        public string OS { get; }

        public string OSVersionNumber { get; }

        public string BuildType { get; }

        public string SoftwareVersion { get; }

        /// <summary>
        /// Prints build type, software version, OS and OS version in that order, each labelled and
        /// separated by spaces.
        /// </summary>
        public override string ToString()
        {
            return $"BuildType: {BuildType} " +
                    $"SoftwareVersion: {SoftwareVersion} " +
                    $"OS: {OS} " +
                    $"OSVersionNumber: {OSVersionNumber}";
        }
    }
}
