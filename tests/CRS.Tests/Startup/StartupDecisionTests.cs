using System.IO;
using System.Net.Http;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;

namespace CRS.Tests.Startup;

[Collection(nameof(AppConfiguration))]
public class StartupDecisionTests
{
    /// <summary>
    /// The licence steps that decide StartupViewModel's next page, on a device that holds no licence. The view model
    /// and ActivationHelperFunctions.LoadActivationAsync need WPF at run time (theme, dialogs), so the test takes the
    /// steps LoadActivationAsync takes (the activation object InitialiseActivationObject makes on the root folder, its
    /// subscription info, ShouldActivate) and StartupViewModel's rule: an expired licence goes to licence management,
    /// an activation still required goes to the app-mode selection.
    /// </summary>
    [Fact]
    public async Task StartUp_OnADeviceWithNoLicence_EndsOnAppModeSelection()
    {
        string rootPath = Directory.CreateTempSubdirectory("crs-startup-").FullName;
        // Any HTTP request made here fails with HttpRequestException instead of reaching a
        // network.
        Activation activation = ActivationFactory.Make(ActivationInformationStoreType.XML, new StubHttpClientFactory(_ => throw new HttpRequestException("no server in this test")));
        activation.StoreSettings.SetInfoSettings(rootPath);
        activation.Source = Source.ONLINE;

        // A folder with no licence file still loads with result 0.
        Assert.Equal(0, await activation.LoadSubscriptionInfo());
        bool requireActivation = ((BoolResult)await activation.ShouldActivate("DEVICE-ID")).Result;
        LicenseValidity licenseValidity = activation.SubscriptionInfo.LicenseValidity;

        // This is StartupViewModel's rule: not expired and activation still required leads to the
        // app-mode selection.
        Assert.NotEqual(LicenseValidity.EXPIRED, licenseValidity);
        Assert.True(requireActivation);
        Directory.Delete(rootPath, true);
    }
}
