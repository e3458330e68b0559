namespace com.fennozo.DrasaZo.Models
{
    /// <summary>
    /// Settable concrete form of IAppUpdateCheckResult; unset strings stay null and UpdateAvailable
    /// stays false.
    /// </summary>
    public class AppUpdateCheckResult : IAppUpdateCheckResult
    {
        public bool UpdateAvailable { get; set; }

        public string AppUpdateVersion { get; set; }

        public string DownloadInfoUrl { get; set; }
    }
}
