using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Models.Messages.ResetResultMessage
{
    /// <summary>
    /// Plain data holder for the outcome of a reset; nothing here checks its values.
    /// </summary>
    public class ResetResultMessage : IResetResultMessage
    {
        public string Header { get; set; }
        public string Message { get; set; }
        public LicenseType LicenseType { get; set; }
        public string DeviceID { get; set; }
    }
}
