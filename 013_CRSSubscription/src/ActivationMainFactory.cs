namespace com.fennozo.CRSSubscription;

using com.fennozo.Gateway;

internal class ActivationMainFactory : IActivationFactory
{
    /// <summary>
    /// informationStoreType has no effect here: every activation gets the BASIC gateway and fresh
    /// XML store settings.
    /// </summary>
    public Activation Build(ActivationInformationStoreType informationStoreType, IHttpClientFactory httpClientFactory)
    {
        // Setup the activation object
        // Gateway type is set to Online for all products as default. 
        Activation activation = new(httpClientFactory)
        {
            CRSActivationGateway = GatewayFactory.Build(GatewayType.BASIC),
            StoreSettings = new SubscriptionInfoXMLSettings()
        };

        return activation;
    }
}
