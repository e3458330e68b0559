/*
 * Builds a CRSSubscriptionInfo backed by an XML reader and an XML writer that share one settings
 * object and one HashLibrary.
 */
namespace com.fennozo.CRSSubscription;

internal class CRSSubscriptionInfoFactory : ISubscriptionInfoFactory
{
    public SubscriptionInfo Build(ISubscriptionInfoSettings settings)
    {
        ActivationInformationStoreType informationStoreType = settings.GetInformationStoreType();
        ISubscriptionInfoWriter infoWriter = null!;
        // A single instance serves both reader and writer, so they draw salts from the same random
        // generator.
        IHashLibrary hashLibrary = new HashLibrary();

        ISubscriptionInfoReader infoReader = new SubscriptionInfoXMLReader(settings, hashLibrary);
        infoWriter = new SubscriptionInfoXMLWriter(settings, hashLibrary);

        return new CRSSubscriptionInfo(infoReader, infoWriter);
    }
}
