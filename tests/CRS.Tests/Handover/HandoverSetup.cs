using System.Runtime.CompilerServices;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Services.HandoverProtocol;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.Handover;

/// <summary>
/// The handover services and view models as App.configureServices and Startup.ConfigureServices register them, behind a
/// licence already checked (the activation names <paramref name="licenceCode"/>), the handover protocol service at the
/// stand-in (the HandoverProtocolServiceBaseAddress setting) and the data folder in <paramref name="folder"/>.
/// AttachMediaViewModel needs the WPF notification dialog service, which cannot be built where WPF is missing: it is
/// made without its constructor, with its empty picture list, as the camera page leaves it before a picture is taken.
/// </summary>
internal sealed class HandoverSetup : IDisposable
{
    public string Folder { get; }

    public ServiceProvider Services { get; }

    public HandoverSetup(string licenceCode, string folder)
    {
        Folder = folder;
        // This is a process-wide setting, which is why tests using this setup share the
        // AppConfiguration collection.
        AppConfiguration.Instance.HandoverProtocolServiceBaseAddress = StubServer.Url("handover/");

        var activation = ActivationFactory.Make(ActivationInformationStoreType.XML, Fake<System.Net.Http.IHttpClientFactory>.Create());
        activation.StoreSettings.SetInfoSettings(folder);
        SubscriptionInfo subscriptionInfo = SubscriptionInfoFactory.Make(activation.StoreSettings);
        subscriptionInfo.LicenseCode = licenceCode;
        // The fake answers only the SubscriptionInfo getter, and every other member returns null.
        IActivation activated = Fake<IActivation>.Create((method, _) => method.Name == "get_SubscriptionInfo" ? subscriptionInfo : null);

        var attachMedia = (AttachMediaViewModel)RuntimeHelpers.GetUninitializedObject(typeof(AttachMediaViewModel));
        // The skipped constructor leaves Pictures null, so the empty list is given here.
        attachMedia.Pictures = [];

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton(Fake<IActivationHelperFunctions>.Create((method, _) => method.Name == "get_Activation" ? activated : null));
        services.AddSingleton(Fake<IDeviceHelperFunctions>.Create((method, _) => method.Name == "GetDataFolderPath" ? folder : null));
        // It is registered as the ready instance, so the container never calls the constructor.
        services.AddSingleton(attachMedia);
        services.AddHttpClient<IHandoverProtocolApiClient, HandoverProtocolApiClient>();
        com.fennozo.CRS.Windows.Startup.ConfigureServices(services);
        Services = services.BuildServiceProvider();
    }

    public T Get<T>() => Services.GetRequiredService<T>();

    /// <summary>
    /// The folder is not deleted here. It belongs to the caller, which may start a second setup on
    /// it.
    /// </summary>
    public void Dispose() => Services.Dispose();
}
