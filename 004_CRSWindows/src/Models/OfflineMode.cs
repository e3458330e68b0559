/*
 * Holds a licence type together with a title and description text.
 */
using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Models
{
    public class OfflineMode
    {
        public LicenseType CrsLicenseType { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
