using System.Net.Http;
using com.fennozo.CRS.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.BusinessServices;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSData.Local;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.Update;

/// <summary>
/// The update services as Startup.ConfigureServices registers them, behind a licence already checked (full mode):
/// an empty data folder and a temporary folder in a temporary root, the update service API, update (DrasaZo) server
/// and file storage at the stand-in server (StubServer) through the preferences, AppSettings:FileStorageAddress and
/// AppConfiguration (tests using it join the AppConfiguration collection).
/// </summary>
internal sealed class UpdateSetup : IDisposable
{
    /// <summary>
    /// Each instance gets a new temporary folder, so no two tests share data or a licence file.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("crs-update-").FullName;

    public string DataFolder => Path.Combine(Folder, "Data");

    public string DownloadFolder => Path.Combine(Folder, "Temp", "Download");

    public string Database => Path.Combine(DataFolder, "crs_selection.sqlite");

    /// <summary>The software version the device reports.</summary>
    public string SoftwareVersion { get; set; } = "1.0.0";

    public CRSPreferences Preferences { get; }

    public SubscriptionInfo SubscriptionInfo { get; }

    public IActivation Activation { get; }

    public ServiceProvider Services { get; }

    public ILocalDataAccessService LocalData => Services.GetRequiredService<ILocalDataAccessService>();

    public UpdateSetup()
    {
        // Temp and Logos are created up front. Download is not; the data update test checks it is
        // absent after installing.
        Directory.CreateDirectory(DataFolder);
        Directory.CreateDirectory(Path.Combine(Folder, "Temp"));
        Directory.CreateDirectory(Path.Combine(Folder, "Logos"));

        Preferences = new CRSPreferences
        {
            UpdateServerAddress = StubServer.Url("update/"),
            UpdateServiceAPIAddress = StubServer.Url("updateapi"),
        };
        var activation = ActivationFactory.Make(ActivationInformationStoreType.XML, new StubHttpClientFactory(_ => throw new HttpRequestException("no server")));
        activation.StoreSettings.SetInfoSettings(Folder);
        SubscriptionInfo = SubscriptionInfoFactory.Make(activation.StoreSettings);
        SubscriptionInfo.Product = CRSProduct.CRS_PRODUCTID_STD_FULL;
        SubscriptionInfo.AppMode = AppMode.APPMODE_CRS_FULL;
        SubscriptionInfo.LicenseCode = "ABCD1234";
        // Later changes to SubscriptionInfo, such as a test setting LicenseType, show through this
        // fake because it returns the same object.
        Activation = Fake<IActivation>.Create((method, _) => method.Name == "get_SubscriptionInfo" ? SubscriptionInfo : null);

        // AppConfiguration.Instance is shared by every test, which is why users of this class join
        // the AppConfiguration collection.
        AppConfiguration.Instance.UpdateServiceBaseAddress = StubServer.Url("update/");

        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["AppSettings:FileStorageAddress"] = StubServer.Url("files/") })
            .Build();

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddOptions();
        // This registers the IHttpClientFactory that the update services create their clients
        // from.
        services.AddHttpClient();
        services.AddSingleton<IConfiguration>(configuration);
        services.AddSingleton(Fake<ICRSPreferenceService>.Create((method, _) => method.Name is "get_CRSPreferences" or "Load" ? Preferences : null));
        // These answers read the properties on every call, not once at registration.
        services.AddSingleton(Fake<IDeviceHelperFunctions>.Create((method, _) => method.Name switch
        {
            "get_RootPath" => Folder,
            "GetDatabasePath" => Database,
            "GetDataFolderPath" => DataFolder,
            "GetTempFolderPath" => Path.Combine(Folder, "Temp"),
            "GetDownloadFolderPath" => DownloadFolder,
            "GetLogosFolderPath" => Path.Combine(Folder, "Logos"),
            _ => null,
        }));
        services.AddSingleton(Fake<IActivationHelperFunctions>.Create((method, _) => method.Name is "get_Activation" or "InitialiseActivationObject" ? Activation : null));
        services.AddSingleton(Fake<IDeviceInfo>.Create((method, _) => method.Name switch
        {
            "GetDeviceInfo" => new DeviceProperties { SoftwareVersion = SoftwareVersion, SystemVersion = "10.0" },
            "GetSoftwareVersion" => SoftwareVersion,
            _ => null,
        }));
        // The network always reports as available, so the checks go online.
        services.AddSingleton(Fake<INetworkStatusHelperFunctions>.Create((method, _) => method.Name == "get_InternetAvailable" ? InternetAvailability.AVAILABLE : null));
        // These are registered before Startup's registrations. For a service registered in both, a
        // single resolve returns the later one.
        services.AddTransient<ILocalCRSDataAccess, LocalCRSDataAccess>();
        services.AddSingleton<ILocalDataAccessService, LocalVehicleDataAccessService>();
        com.fennozo.CRS.Windows.Startup.ConfigureServices(services);
        // The constructor cannot await, so the initialisation below blocks until it finishes.
        Services = services.BuildServiceProvider();
        // The program initialises the local database service at start-up, before any data is installed.
        ((IDataAccessService)LocalData).Initialise().GetAwaiter().GetResult();
    }

    /// <summary>
    /// The data update as DownloadViewModel runs it: check for an update; when there is one, download and install it.
    /// </summary>
    public async Task<ICheckDatabaseUpdateResultModel> UpdateDataAsync()
    {
        var cancellation = new CancellationTokenSource();
        // This Progress has no handler, so status reports are discarded.
        var reports = new Progress<DownloadStatusReport>();
        ICheckDatabaseUpdateResultModel result = await Services.GetRequiredService<ICheckDownloadDataBusinessService>().ExecuteAsync(cancellation, reports);
        // Files are downloaded and installed only when the check found an update. Otherwise the
        // result is returned as it is.
        if (result.FullReleaseUpdateAvailable || result.DatabaseUpdateAvailable)
        {
            await Services.GetRequiredService<IProcessDownloadDataBusinessService>().ExecuteAsync(result.UpdateFiles, result.DatabaseRelease, cancellation, reports);
        }
        return result;
    }

    public void Dispose()
    {
        // Services are disposed first and the SQLite pool is reset next. Until then a pooled
        // connection can hold the database file open and make the folder delete fail.
        Services.Dispose();
        SQLite.SQLiteAsyncConnection.ResetPool();
        Directory.Delete(Folder, recursive: true);
    }
}
