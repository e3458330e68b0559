/*
 * Contract for reading stored subscription info into a caller-supplied object, checking whether
 * the store exists or is compromised, and removing it.
 */
using com.fennozo.Gateway;
using com.fennozo.CRSGlobals;

namespace com.fennozo.CRSSubscription
{
    public interface ISubscriptionInfoReader
    {
        
        System.Threading.Tasks.Task<int> ReadSubscriptionInfo(SubscriptionInfo info);
        System.Threading.Tasks.Task<bool> SourceExist();
        System.Threading.Tasks.Task<BoolResult> IsCompromised();
        System.Threading.Tasks.Task<int> RemoveSubscriptionInfo();        

    }
}
