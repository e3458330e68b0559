/*
 * Sources a config reader can use; UNKNOWN is the default zero value.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum ConfigReaderType
    {
        UNKNOWN,
        RESOURCE,
        REMOTE,
        LOCAL
    }
}
