/*
 * Contract that reports which kind of store holds activation information and sets its directory.
 */
using com.fennozo.Gateway;
using com.fennozo.CRSGlobals;

namespace com.fennozo.CRSSubscription
{
    public interface ISubscriptionInfoSettings
    {
        ActivationInformationStoreType GetInformationStoreType();
        void SetInfoSettings(string directory);
    }
}
