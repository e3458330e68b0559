/*
 * Looks up, in the background, the product this installation was activated as, starting the read
 * at construction. GetProduct gives that product only once the read has finished without error,
 * and null before then or after a failure.
 */
namespace com.fennozo.CRS.Windows.Telemetry
{
  using System;
  using System.Net.Http;
  using System.Threading.Tasks;
  using com.fennozo.CRS.Windows.HelperFunctions;
  using com.fennozo.CRSGlobals.Constants.Enums;
  using com.fennozo.CRSSubscription;

  internal sealed class ActivationEditionSource : ITelemetryEditionSource
  {
    private readonly Task<CRSProduct?> _read;

    // The edition dimension is the product that the installation was activated
    // as, read from the local activation information.
    public ActivationEditionSource(
      IDeviceHelperFunctions deviceHelperFunctions,
      IHttpClientFactory httpClientFactory)
      : this(() => Task.Run(() =>
        ReadLocalSubscriptionAsync(deviceHelperFunctions, httpClientFactory)))
    {
    }

    internal ActivationEditionSource(Func<Task<CRSProduct?>> read)
    {
      // The factory is called here, so the read is already running when construction returns.
      _read = read();
    }

    public CRSProduct? GetProduct()
    {
      // While the read is running, faulted or cancelled there is no product, so an early caller
      // gets null and a later call may not.
      if(!_read.IsCompletedSuccessfully)
      {
        return null;
      }
      return _read.Result;
    }

    private static async Task<CRSProduct?> ReadLocalSubscriptionAsync(
      IDeviceHelperFunctions deviceHelperFunctions,
      IHttpClientFactory httpClientFactory)
    {
      Activation activation = ActivationFactory.Make(
        ActivationInformationStoreType.XML,
        httpClientFactory);
      activation.StoreSettings.SetInfoSettings(deviceHelperFunctions.RootPath);
      // Only a zero result from LoadSubscriptionInfo yields a product, and a null SubscriptionInfo
      // still gives null.
      return (await activation.LoadSubscriptionInfo().ConfigureAwait(false)) == 0
        ? activation.SubscriptionInfo?.Product
        : null;
    }
  }
}
