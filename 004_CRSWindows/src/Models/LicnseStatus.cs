/*
 * Licence and site-licence states with explicit values. LicenseStatus skips 2, while
 * SiteLicenseStatus uses 2 for a state calculated offline. Matching activated and renewed states
 * share the same numbers in both enums.
 */
using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Models
{
    public enum LicenseStatus
    {
        LICENCE_NOT_ACTIVATED = 0,
        LICENCE_ACTIVATED_ONLINE = 1,
        LICENCE_ACTIVATED_OFFLINE = 3,
        LICENCE_RENEWED_OFFLINE = 4,
        LICENCE_RENEWED_ONLINE = 5,
        LICENSE_RESET_OFFLINE = 6
    }

    public enum SiteLicenseStatus
    {
        SITE_LICENCE_NOT_ACTIVATED = 0,
        SITE_LICENCE_ACTIVATED_ONLINE = 1,
        SITE_LICENCE_CALCULATED_OFFLINE = 2,
        SITE_LICENCE_ACTIVATED_OFFLINE = 3,
        SITE_LICENCE_RENEWED_OFFLINE = 4,
        SITE_LICENCE_RENEWED_ONLINE = 5
    };
}
