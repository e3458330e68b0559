/*
 * Server kinds numbered 1 to 4, so zero matches no member.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum CRSServerType
    {
        CRS_GATEWAY = 1,
        ALTERNATIVE_VRS = 2,
        PROXY = 3,
        UPDATE = 4
    }
}
