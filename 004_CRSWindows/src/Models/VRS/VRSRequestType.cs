/*
 * Kinds of VRS request, with UnknownRequest as the zero default.
 */
namespace com.fennozo.CRS.Windows.Models.VRS
{
    public enum VRSRequestType
    {
        UnknownRequest,     
        LicensePlateRequest,
        VinCodeRequest,
        ModelCodeRequest,
        VrsDatarequest
    }
}
