namespace com.fennozo.CRS.Windows.Telemetry
{
    /// <summary>Terminal outcome of a data release download.</summary>
    public enum DataReleaseDownloadOutcome
    {
        /// <summary>
        /// Success is 0, so an unset outcome reads as Success.
        /// </summary>
        Success,
        Error,
        Cancelled
    }
}
