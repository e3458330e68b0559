/*
 * Contract for building an Activation for a chosen store type from an HTTP client factory.
 */
using System.Net.Http;
using com.fennozo.Gateway;
using com.fennozo.CRSGlobals;

namespace com.fennozo.CRSSubscription
{
    interface IActivationFactory
    {
        Activation Build(ActivationInformationStoreType informationStoreType, IHttpClientFactory httpClientFactory);
    }
}
