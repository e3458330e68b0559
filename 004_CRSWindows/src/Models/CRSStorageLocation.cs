/*
 * Storage folder identifiers numbered 1 to 4; the default value 0 is unnamed.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum CRSStorageLocation
    {
        CRS_STORAGEFOLDER_DATA = 1,
        CRS_STORAGEFOLDER_LOGOS = 2,
        CRS_STORAGEFOLDER_TEMP = 3,
        CRS_STORAGEFOLDER_EXT_DATA = 4
    }
}
