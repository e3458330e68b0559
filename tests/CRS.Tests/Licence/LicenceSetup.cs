using System.Reactive.Concurrency;
using com.fennozo.CRS.Windows.AppSettingsOptions;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.HttpMessageHandlers;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices;
using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices;
using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRSData.Local;
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Tests.Support;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Sentry;

namespace CRS.Tests.Licence;

/// <summary>
/// The licence services as the program registers them (App.configureServices' lines the licence jobs need, then
/// Startup.ConfigureServices' conventions and the telemetry pipeline), with the machine moved aside: the program folder
/// (CommonApplicationData) is a temporary folder whose preference file points the subscription service at the stand-in,
/// and what Windows answers (the hardware fingerprint through WMI, the region and language through kernel32) is fixed.
/// </summary>
public sealed class LicenceSetup : IDisposable
{
    public LicenceSetup()
    {
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), optional: false)
            .Build();
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IConfiguration>(configuration);

        // As App.configureServices.
        services.Configure<AppSettings>(configuration.GetSection("AppSettings"));
        services.AddHttpClientWithProxy();
        services.AddMemoryCache();
        services.AddTransient<IBearerTokenCache, BearerTokenCache>();
        services.AddTransient<AuthHeaderHandler>();
        services.AddTransient<SentryHttpMessageHandler>();
        services.AddHttpClient<ICrsBearerAuthenticationHttpClient, CrsBearerAuthenticationHttpClient>();
        services.AddHttpClient<VehicleDataAccessServiceHttpClient>(httpClient => httpClient.BaseAddress = new Uri(StubServer.Url("vehicledata/")))
            .AddHttpMessageHandler<AuthHeaderHandler>();
        services.AddTransient<ILocalCRSDataAccess, LocalCRSDataAccess>();
        services.AddTransient<IOnlineDataAccesService, OnlineDataAccessService>();
        services.AddSingleton<ILocalDataAccessService, LocalVehicleDataAccessService>();
        services.AddTransient<IDataAccessServiceRouter, DataAccessServiceRouter>();
        services.AddTransient<IAzureConfigurationService, AzureConfigurationService>();
        services.AddTransient<IScheduler, TaskPoolScheduler>(_ => TaskPoolScheduler.Default);
        com.fennozo.CRS.Windows.Startup.ConfigureServices(services);
        TelemetryPipeline.AddCrsTelemetry(services, configuration, TelemetryBuildInfo.Current, null);

        services.AddSingleton(Fake<IDeviceHelperFunctions>.Create((method, _) => method.Name switch
        {
            "get_RootPath" => Folder,
            "GetDataFolderPath" => Path.Combine(Folder, "Data"),
            "GetDatabasePath" => Path.Combine(Folder, "Data", "crs_selection.sqlite"),
            "GetTempFolderPath" => Path.Combine(Folder, "Temp"),
            _ => null,
        }));
        services.AddSingleton(Fake<IDeviceInfo>.Create((method, _) => method.Name switch
        {
            nameof(IDeviceInfo.GetFingerPrint) => new Fingerprint { FingerPrintString = "BFEBFBFF000906EA-Z390-00330-80000-00000-AAOEM", FingerPrintType = FPType.DEFAULT },
            nameof(IDeviceInfo.GetDeviceInfo) => new DeviceProperties { DeviceName = "TEST-PC", SoftwareVersion = "5.0.34.0", Platform = XPlatform.WINDOWS_DESKTOP, DeviceType = XDeviceType.DESKTOP, Model = "Test, Test, Windows.Desktop" },
            _ => null,
        }));
        services.AddTransient(_ => Fake<ISystemSettingsInfoBusinessService>.Create((_, _) => new RegionalSystemSettings
        {
            RegionInfo = new SystemRegionInfo { Id = 39 },
            LanguageInfo = new SystemLanguageInfo { TwoLetterISO = "de" },
        }));
        Services = services.BuildServiceProvider();

        Directory.CreateDirectory(Path.Combine(Folder, "Settings"));
        Services.GetRequiredService<ICRSPreferenceService>().Save(new CRSPreferences { SubServiceBaseAddress = StubServer.Url("subscription") });
    }

    public string Folder { get; } = Directory.CreateTempSubdirectory("crs-licence-").FullName;

    public ServiceProvider Services { get; }

    /// <summary>ActivationHelperFunctions as the pages and AutomaticActivationService get it: its activation object made on the folder.</summary>
    public IActivationHelperFunctions Helper => Services.GetRequiredService<IActivationHelperFunctions>();

    public CRSPreferences Preferences => Services.GetRequiredService<ICRSPreferenceService>().Load();

    public void Dispose()
    {
        Services.Dispose();
        Directory.Delete(Folder, recursive: true);
    }
}
