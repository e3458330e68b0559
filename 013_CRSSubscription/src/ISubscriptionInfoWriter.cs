/*
 * Contract for saving a SubscriptionInfo to storage, returning an integer result asynchronously.
 */
using System.Threading.Tasks;
using com.fennozo.Gateway;
using com.fennozo.CRSGlobals;

namespace com.fennozo.CRSSubscription
{
    public interface ISubscriptionInfoWriter
    {
        System.Threading.Tasks.Task<int> WriteSubscriptionInfo(SubscriptionInfo info);
    }
}
