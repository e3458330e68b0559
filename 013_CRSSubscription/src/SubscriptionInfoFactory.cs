/*
 * Static entry point that builds a SubscriptionInfo through CRSSubscriptionInfoFactory, which
 * returns the XML-backed CRSSubscriptionInfo.
 */
namespace com.fennozo.CRSSubscription;

public class SubscriptionInfoFactory
{
    public static SubscriptionInfo? Make(ISubscriptionInfoSettings settings)
    {
        ISubscriptionInfoFactory CRSSubInfoFactory = new CRSSubscriptionInfoFactory();
        return CRSSubInfoFactory.Build(settings);
    }
}
