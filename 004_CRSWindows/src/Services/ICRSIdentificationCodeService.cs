/*
 * Builds identification and machine codes; the fingerprint type defaults to FPType.UNKNOWN when a
 * caller passes none.
 */
using com.fennozo.CRS.Windows.Models;

namespace com.fennozo.CRS.Windows.Services
{
    public interface ICRSIdentificationCodeService
    {
        string CreateIdCode(string licenseCode, FPType hardwareFingerPrintType = FPType.UNKNOWN);
        string CreateMachineCode(FPType hardwareFingerPrintType = FPType.UNKNOWN);
    }
}
