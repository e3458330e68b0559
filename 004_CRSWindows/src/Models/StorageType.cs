/*
 * Local or removable storage, numbered from 1, so zero has no name.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum StorageType
    {
        STORAGE_LOCAL = 1,
        STORAGE_REMOVABLE = 2
    }
}
