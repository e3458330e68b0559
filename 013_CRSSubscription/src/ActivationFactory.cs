/*
 * Builds an Activation by handing the store type and HTTP client factory to ActivationMainFactory
 * and returning what it builds.
 */
namespace com.fennozo.CRSSubscription;

public class ActivationFactory
{
    public static Activation? Make(ActivationInformationStoreType informationStoreType, IHttpClientFactory httpClientFactory)
    {
        IActivationFactory CRSActivationFactory = new ActivationMainFactory();
        return CRSActivationFactory.Build(informationStoreType, httpClientFactory);
    }
}
