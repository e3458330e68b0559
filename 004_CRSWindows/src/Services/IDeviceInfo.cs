using com.fennozo.CRS.Windows.Models;

namespace com.fennozo.CRS.Windows.Services
{
    public interface IDeviceInfo
    {
        /// <summary>
        /// Without an argument the fingerprint type defaults to FPType.UNKNOWN.
        /// </summary>
        Fingerprint GetFingerPrint(FPType fingerprintType = FPType.UNKNOWN);
        DeviceProperties GetDeviceInfo();
        string GetSoftwareVersion();
    }
}
