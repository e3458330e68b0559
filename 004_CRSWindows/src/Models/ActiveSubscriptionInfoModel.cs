/*
 * Settable property bag describing the active subscription; apart from LicenseType every value is
 * kept as text, including the end date.
 */
using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Models;

public class ActiveSubscriptionInfoModel
{
    public string LicenseCode { get; set; }
    public LicenseType LicenseType { get; set; }
    public string CompanyName { get; set; }
    public string DeviceID { get; set; }
    public string SubscriptionEdition { get; set; }
    public string SubscriptionSoftware { get; set; }
    public string SubscriptionDatabase { get; set; }
    public string SubscriptionEndDate { get; set; }
}
