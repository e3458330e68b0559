/*
 * A concrete SubscriptionInfo that only passes its reader and writer to the base constructor.
 */
namespace com.fennozo.CRSSubscription;
public class CRSSubscriptionInfo : SubscriptionInfo
{
    public CRSSubscriptionInfo(ISubscriptionInfoReader infoReader, ISubscriptionInfoWriter infoWriter)
        : base(infoReader, infoWriter) { }
}
