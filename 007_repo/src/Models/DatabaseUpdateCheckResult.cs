namespace com.fennozo.DrasaZo.Models
{
    /// <summary>
    /// Settable concrete form of IDatabaseUpdateCheckResult; unset values stay null and both flags
    /// default to false.
    /// </summary>
    public class DatabaseUpdateCheckResult : IDatabaseUpdateCheckResult
    {
        public bool UpdateAvailable { get; set; }

        public string DBVersion { get; set; }

        public string FirstUpdateVersion { get; set; }

        public string DataReleaseVersion { get; set; }

        public DatabaseSelectionFile DatabaseSelectionFile { get; set; }

        public DatabaseInfoFile DatabaseInfoFile { get; set; }

        public InitialDataFile InitialDataFile { get; set; }

        public bool FinalUpdate { get; set; }
    }
}
