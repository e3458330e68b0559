using System.Net.Http;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.HttpMessageHandlers;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSData.Local;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;
using CrsServices.Hosts;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.VehicleData;

/// <summary>
/// The vehicle data services as App.configureServices registers them, behind a licence already checked: the local
/// database built from the shipped schema and the stand-in's data set in a temporary folder, the online service at
/// the stand-in server (StubServer), the preferences' database source choosing between them.
/// </summary>
internal sealed class VehicleDataSetup : IDisposable
{
    /// <summary>
    /// Each setup gets its own temporary folder, removed in Dispose, so setups never share a
    /// database file.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("crs-vehicledata-").FullName;

    public ServiceProvider Services { get; }

    public IDataAccessServiceRouter Router => Services.GetRequiredService<IDataAccessServiceRouter>();

    public VehicleDataSetup(DatabaseSource source)
    {
        // The database goes in a Data subfolder, which is created before the build writes into it.
        string database = Path.Combine(Folder, "Data", VehicleDatabase.FileName);
        Directory.CreateDirectory(Path.GetDirectoryName(database));
        VehicleDatabase.Build(database);

        var preferences = new CRSPreferences { DatabaseSource = source };
        // Every HTTP call the activation makes fails, so the licence stays exactly as set below.
        var activation = ActivationFactory.Make(ActivationInformationStoreType.XML, new StubHttpClientFactory(_ => throw new HttpRequestException("no server")));
        activation.StoreSettings.SetInfoSettings(Folder);
        SubscriptionInfo subscriptionInfo = SubscriptionInfoFactory.Make(activation.StoreSettings);
        subscriptionInfo.LicenseCode = "ABCD1234";
        subscriptionInfo.DeviceID = "DEVICE-ID";
        IActivation activated = Fake<IActivation>.Create((method, _) => method.Name == "get_SubscriptionInfo" ? subscriptionInfo : null);
        // This sets a process-wide singleton, which is why tests using this setup share the
        // AppConfiguration collection.
        AppConfiguration.Instance.CrsBearerTokenBaseAddress = StubServer.Url("token/");

        var services = new ServiceCollection();
        services.AddLogging();
        // The getter and Load both hand back the same preferences, so the source chosen here
        // applies whichever of them a service calls.
        services.AddSingleton(Fake<ICRSPreferenceService>.Create((method, _) => method.Name is "get_CRSPreferences" or "Load" ? preferences : null));
        // RootPath is the temporary folder and GetDatabasePath is the built file; every other
        // member returns null.
        services.AddSingleton(Fake<IDeviceHelperFunctions>.Create((method, _) => method.Name switch
        {
            "get_RootPath" => Folder,
            "GetDatabasePath" => database,
            _ => null,
        }));
        services.AddSingleton(Fake<IActivationHelperFunctions>.Create((method, _) => method.Name is "get_Activation" or "InitialiseActivationObject" ? activated : null));

        services.AddMemoryCache();
        services.AddTransient<IBearerTokenCache, BearerTokenCache>();
        // IHttpClientFactory needs delegating handlers registered as transient. This handler adds
        // the bearer token from the cache to every vehicle data request.
        services.AddTransient<AuthHeaderHandler>();
        services.AddHttpClient<ICrsBearerAuthenticationHttpClient, CrsBearerAuthenticationHttpClient>();
        services.AddHttpClient<VehicleDataAccessServiceHttpClient>(httpClient => httpClient.BaseAddress = new Uri(StubServer.Url("vehicledata/")))
            .AddHttpMessageHandler<AuthHeaderHandler>();
        services.AddTransient<ILocalCRSDataAccess, LocalCRSDataAccess>();
        services.AddTransient<IOnlineDataAccesService, OnlineDataAccessService>();
        // Local data access is a singleton; the router is resolved fresh on each request for it.
        services.AddSingleton<ILocalDataAccessService, LocalVehicleDataAccessService>();
        services.AddTransient<IDataAccessServiceRouter, DataAccessServiceRouter>();
        Services = services.BuildServiceProvider();
    }

    public void Dispose()
    {
        // The services are disposed first so that they let go of files in the folder before it is
        // deleted.
        Services.Dispose();
        Directory.Delete(Folder, recursive: true);
    }
}
