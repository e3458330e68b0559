using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.ExtranetInfo;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using Microsoft.Extensions.Primitives;
using System.Net.Http;
using System.Net.Http.Headers;

namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// Stores the information to be displayed on various screens about the licensed product
    /// </summary>
    public class ActiveSubscriptionInfoModel
    {
        public CRSProduct CrsProduct { get; set; }
        public string ProductName { get; set; }
        public int RenewalDaysCount { get; set; }

        /// <summary>
        /// Can only have value if activation was loaded from extranet utilising <see cref="IActivationHelperFunctions.LoadActiveSubscriptionInfoAsync"/>
        /// </summary>
        public CRSExtranetInfo? ExtranetInfo { get; set; }

        /// <summary>
        /// Defaults describe an unlicensed state: FREE product, zero renewal days and no extranet
        /// info. ProductName starts empty rather than null, so it can be shown directly.
        /// </summary>
        public ActiveSubscriptionInfoModel()
        {
            CrsProduct = CRSProduct.FREE;
            ProductName = "";
            RenewalDaysCount = 0;
            ExtranetInfo = null;
        }
    }
}
