using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Models.Messages.ResetResultMessage
{
    /// <summary>
    /// Null object: one shared instance with empty texts and LicenseType.UNKNOWN, so callers need
    /// no null checks.
    /// </summary>
    public class NullResetResultMessage : IResetResultMessage
    {
        public static NullResetResultMessage Instance { get; } = new NullResetResultMessage();

        private NullResetResultMessage()
        {
        }

        public string Header => string.Empty;
        public string Message => string.Empty;
        public LicenseType LicenseType => LicenseType.UNKNOWN;
        public string DeviceID => string.Empty;
    }
}
