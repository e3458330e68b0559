using System.Net.Http;
using com.fennozo.CRS.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Compression.Data;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.GraphicService;
using com.fennozo.CRS.Windows.Services.GraphicService.Interfaces;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRSData.Local;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;
using CrsServices.Hosts;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.Graphic;

/// <summary>
/// The rescue-sheet and document services as App.configureServices registers them, behind a licence already checked:
/// the local database and the vehicles' .mpfz files (built by the stand-in) in a temporary data folder, the graphic and
/// document services at the stand-in server (StubServer), the preferences' database source choosing the graphic service.
/// </summary>
internal sealed class GraphicSetup : IDisposable
{
    /// <summary>
    /// Each instance gets a fresh temporary folder, so tests share no files. Dispose deletes it
    /// with everything under it.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("crs-graphic-").FullName;

    public string DataFolder => Path.Combine(Folder, "Data");

    public string TempFolder => Path.Combine(Folder, "Temp");

    public string DocumentFolder => Path.Combine(Folder, "Documents");

    public CRSPreferences Preferences { get; }

    public ServiceProvider Services { get; }

    public IGraphicServiceRouter Router => Services.GetRequiredService<IGraphicServiceRouter>();

    public GraphicSetup(DatabaseSource source)
    {
        // The folders exist before any service runs, because the fake device helpers hand out
        // these paths as they are.
        Directory.CreateDirectory(DataFolder);
        Directory.CreateDirectory(TempFolder);
        Directory.CreateDirectory(DocumentFolder);
        // The same path is built into the database here and returned by GetDatabasePath below.
        string database = Path.Combine(DataFolder, VehicleDatabase.FileName);
        VehicleDatabase.Build(database);
        VehicleGraphicFiles.BuildMpfzFiles(DataFolder);

        Preferences = new CRSPreferences { DatabaseSource = source };
        // Any HTTP call from activation throws, so nothing is fetched from a server. The
        // subscription below is set locally instead.
        var activation = ActivationFactory.Make(ActivationInformationStoreType.XML, new StubHttpClientFactory(_ => throw new HttpRequestException("no server")));
        activation.StoreSettings.SetInfoSettings(Folder);
        SubscriptionInfo subscriptionInfo = SubscriptionInfoFactory.Make(activation.StoreSettings);
        // Sets the product on the subscription that the fake activation hands out.
        subscriptionInfo.Product = CRSProduct.CRS_PRODUCTID_STD_FULL;
        // A Fake answers only the members named in its lambda and returns null for all others.
        // Property getters are matched by their get_ names.
        IActivation activated = Fake<IActivation>.Create((method, _) => method.Name == "get_SubscriptionInfo" ? subscriptionInfo : null);
        // This writes the process-wide singleton and stays set after the test, which is why the
        // test classes share one xUnit collection.
        com.fennozo.CRSAppConfiguration.AppConfiguration.Instance.DocServiceBaseAddress = StubServer.Url("document/");

        var services = new ServiceCollection();
        services.AddLogging();
        // Both the getter and Load return this one Preferences object, so its DatabaseSource picks
        // the graphic service the router uses.
        services.AddSingleton(Fake<ICRSPreferenceService>.Create((method, _) => method.Name is "get_CRSPreferences" or "Load" ? Preferences : null));
        services.AddSingleton(Fake<IDeviceHelperFunctions>.Create((method, _) => method.Name switch
        {
            "get_RootPath" => Folder,
            "GetDatabasePath" => database,
            "GetDataFolderPath" => DataFolder,
            "GetTempFolderPath" => TempFolder,
            "GetFAQFolderPath" or "GetLicenceAgreementFolderPath" or "GetPrivacyStatementFolderPath" => DocumentFolder,
            _ => null,
        }));
        services.AddSingleton(Fake<IActivationHelperFunctions>.Create((method, _) => method.Name is "get_Activation" or "InitialiseActivationObject" ? activated : null));
        services.AddSingleton(Fake<IDeviceInfo>.Create((method, _) => method.Name == "GetSoftwareVersion" ? "1.0.0" : null));
        // Only ExecuteAsync with a string first argument answers true. Any other call gets null,
        // not a Task.
        services.AddSingleton(Fake<ICheckFennozoServiceReachabilityBusinessService>.Create((method, args) => method.Name == "ExecuteAsync" && args[0] is string ? Task.FromResult(true) : null));
        // The internet always reads as available, so with DatabaseSource.Online the router goes to
        // the graphic service.
        services.AddSingleton(Fake<INetworkStatusHelperFunctions>.Create((method, _) => method.Name == "get_InternetAvailable" ? InternetAvailability.AVAILABLE : null));

        services.AddSingleton<IFileSystemService, FileSystemService>();
        services.AddTransient<IZipCompressedDataHandler, ZipCompressedDataHandler>();
        services.AddTransient<IVehicleGraphicHelperFunctions, VehicleGraphicHelperFunctions>();
        services.AddTransient<IFennozoDocHelperFunctions, FennozoDocHelperFunctions>();
        services.AddTransient<ILocalCRSDataAccess, LocalCRSDataAccess>();
        services.AddSingleton<ILocalDataAccessService, LocalVehicleDataAccessService>();
        // The typed client's base address points at the graphic path of the local server, so the
        // remote graphic service calls it.
        services.AddHttpClient<GraphicServiceHttpClient>(httpClient => httpClient.BaseAddress = new Uri(StubServer.Url("graphic/")));
        services.AddTransient<ILocalGraphicService, LocalGraphicService>();
        services.AddTransient<IRemoteGraphicService, RemoteGraphicService>();
        services.AddTransient<IGraphicServiceRouter, GraphicServiceRouter>();
        // Services the tests do not resolve stay unbuilt until first asked for.
        Services = services.BuildServiceProvider();
    }

    public void Dispose()
    {
        // The provider is disposed before the folder is deleted, so disposable services it built
        // release their files first. On Windows, deleting an open file fails.
        Services.Dispose();
        Directory.Delete(Folder, recursive: true);
    }
}
