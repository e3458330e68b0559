using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace CRS.Tests.Update;

[Collection(nameof(AppConfiguration))]
public class RemoteConfigurationTests
{
    [Fact]
    public async Task CheckConfiguration_OfASiteLicence_SavesTheLicencesConfigurationAsConfigJson()
    {
        using var setup = new UpdateSetup();
        // The Fake activation returns this same SubscriptionInfo object, so the change reaches the
        // service.
        setup.SubscriptionInfo.LicenseType = LicenseType.SITE;
        // The address is set in the shared AppConfiguration, which is why the class joins its
        // collection.
        AppConfiguration.Instance.ConfigServiceBaseAddress = StubServer.Url("config/");

        bool updated = await setup.Services.GetRequiredService<IConfigServiceHelperFunctions>()
            .CheckConfigurationAsync(setup.Activation, false);

        Assert.True(updated);
        JObject config = JObject.Parse(await File.ReadAllTextAsync(Path.Combine(setup.Folder, "config.json")));
        // ABCD1234 is the licence code UpdateSetup sets, so the saved configuration belongs to
        // this licence.
        Assert.Equal("ABCD1234", (string)config["LicenceInfo"]["IDCode"]);
        Assert.Equal("2.0", (string)config["ConfigInfo"]["ConfigVersion"]);
    }

    [Fact]
    public async Task CheckConfiguration_WithTheConfigFileButNoStoredVersion_ChecksTheServiceAgain()
    {
        using var setup = new UpdateSetup();
        setup.SubscriptionInfo.LicenseType = LicenseType.SITE;
        AppConfiguration.Instance.ConfigServiceBaseAddress = StubServer.Url("config/");
        var configuration = setup.Services.GetRequiredService<IConfigServiceHelperFunctions>();
        await configuration.CheckConfigurationAsync(setup.Activation, false);
        // config.json stays in place; only the stored version is cleared. The service must then
        // check again and report an update.
        setup.Preferences.ConfigVersion = null;

        Assert.True(await configuration.CheckConfigurationAsync(setup.Activation, false));
    }
}
