/*
 * Three document kinds valued 1, 2 and 4, so zero and 3 match no member.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Models
{
    public enum FennozoDocType
    {
        FAQ = 1,
        LICENSE_AGREEMENT = 2,
        PRIVACY_STATEMENT = 4
    }
}
