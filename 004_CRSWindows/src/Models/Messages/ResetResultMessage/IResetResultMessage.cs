/*
 * Read-only result of a licence reset: header and message text, the licence type and a device ID.
 */
using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Models.Messages.ResetResultMessage
{
    public interface IResetResultMessage
    {
        string Header { get; }
        string Message { get; }
        LicenseType LicenseType { get; }
        string DeviceID { get; }
    }
}
