/*
 * Contract that builds a SubscriptionInfo from the given store settings.
 */
namespace com.fennozo.CRSSubscription
{
    interface ISubscriptionInfoFactory
    {
        SubscriptionInfo Build(ISubscriptionInfoSettings settings);
    }
}
