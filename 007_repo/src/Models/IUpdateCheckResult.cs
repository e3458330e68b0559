/*
 * Base for update check results, holding only the UpdateAvailable flag.
 */
namespace com.fennozo.DrasaZo.Models
{
    public interface IUpdateCheckResult
    {
        bool UpdateAvailable { get; set; }
    }
}
