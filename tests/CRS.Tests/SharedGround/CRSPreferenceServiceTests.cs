using com.fennozo.CRS.Windows.AppSettingsOptions;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Camera;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices;
using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Tests.Support;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace CRS.Tests.SharedGround;

/// <summary>
/// Load writes the service addresses into AppConfiguration.Instance, which the whole process
/// shares.
/// </summary>
[Collection(nameof(AppConfiguration))]
public class CRSPreferenceServiceTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("crs-prefs-").FullName;

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    [Fact]
    public void SaveThenLoad_RoundTripsThePreferenceFileAndFillsAppConfiguration()
    {
        var preferences = new CRSPreferences
        {
            VrsServiceBaseAddress = StubServer.Url("vrs/"),
            SubServiceBaseAddress = StubServer.Url("subscription"),
            GraphicServiceBaseAddress = StubServer.Url("graphic/"),
            DarkMode = true,
        };

        // Separate service instances are used, so Load has to read the file rather than anything
        // the first instance holds.
        NewService().Save(preferences);
        var loaded = NewService().Load();

        Assert.True(File.Exists(Path.Combine(_folder, "CRSPreferences.json")));
        Assert.True(loaded.DarkMode);
        Assert.Equal(StubServer.Url("vrs/"), AppConfiguration.Instance.VrsServiceBaseAddress);
        Assert.Equal(StubServer.Url("subscription"), AppConfiguration.Instance.SubscriptionServiceBaseAddress);
        Assert.Equal(StubServer.Url("graphic/"), AppConfiguration.Instance.GraphicServiceBaseAddress);
        // This address is left at its default in the preferences, and that default is what
        // AppConfiguration receives.
        Assert.Equal(preferences.ConfigServiceBaseAddress, AppConfiguration.Instance.ConfigServiceBaseAddress);
    }

    [Theory]
    [InlineData(39, CRSCountry.Germany, DBRegion.DB_REGION_EU)]
    [InlineData(223, CRSCountry.USA, DBRegion.DB_REGION_USA)]
    public void FirstStart_TakesCountryAndDatabaseRegionFromTheSystemRegion(int geoId, CRSCountry country, DBRegion region)
    {
        var system = new RegionalSystemSettings { RegionInfo = new SystemRegionInfo { Id = geoId }, LanguageInfo = new SystemLanguageInfo { TwoLetterISO = "en" } };
        var culture = new CRSCulturePreferenceService(NullLogger<CRSCulturePreferenceService>.Instance,
            Fake<ISystemSettingsInfoBusinessService>.Create((method, _) => method.Name == "Execute" ? system : null));

        // The folder holds no preference file, so Load takes the country and the region from the
        // culture service.
        var preferences = NewService(culture).Load();

        Assert.Equal(country, preferences.CRS_Country);
        Assert.Equal(region, preferences.CRS_Region);
    }

    // A fresh service, as the program builds it: the shipped appsettings.json with the preference file moved to a temp folder.
    private CRSPreferenceService NewService(ICRSCulturePreferenceService culture = null)
    {
        // Later configuration sources win, so the in-memory entry replaces the preference file
        // path from appsettings.json.
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
            .AddInMemoryCollection(new Dictionary<string, string> { ["AppSettings:CRSPreferenceFile"] = Path.Combine(_folder, "CRSPreferences.json") })
            .Build();
        // AppSettings is bound from the same configuration, with the overridden path.
        var appSettings = new ServiceCollection().Configure<AppSettings>(configuration.GetSection("AppSettings"))
            .BuildServiceProvider().GetRequiredService<IOptions<AppSettings>>();
        var fileSystem = new FileSystemService(NullLogger<FileSystemService>.Instance);

        // When no culture service is given, one that throws is used, so an unexpected first-start
        // path fails the test.
        return new CRSPreferenceService(NullLogger<CRSPreferenceService>.Instance, appSettings,
            new AzureConfigurationService(NullLogger<AzureConfigurationService>.Instance, configuration),
            new DeviceHelperFunctions(NullLogger<DeviceHelperFunctions>.Instance, appSettings, fileSystem),
            culture ?? new UnusedCulture(), fileSystem, new VideoService());
    }

    // Asked only when no preference file exists yet.
    private sealed class UnusedCulture : ICRSCulturePreferenceService
    {
        public CRSLocale GetCRSLocale() => throw new NotSupportedException();
        public CRSCountry GetCRSCountry() => throw new NotSupportedException();
        public DBRegion GetDBRegion() => throw new NotSupportedException();
    }
}
