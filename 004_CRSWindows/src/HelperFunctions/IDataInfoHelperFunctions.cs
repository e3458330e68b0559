/*
 * Declares async data loading and checking against a SubscriptionInfo, each with an optional
 * string progress reporter, plus flags for first installation and data-file validity.
 */
using com.fennozo.CRSSubscription;
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    public interface IDataInfoHelperFunctions : IGlobalHelperFunctions
    {
        bool InitialInstallation { get; }
        bool ValidDataFiles { get; }
        Task LoadDataAsync(IProgress<String> progressStatus = null);
        Task CheckDataFilesAsync(SubscriptionInfo subscriptionInfo, IProgress<String> progressStatus = null);
    }
}
