using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Concurrency;
using com.fennozo.CRS.Windows;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.HttpMessageHandlers;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.GraphicService;
using com.fennozo.CRS.Windows.Services.GraphicService.Interfaces;
using com.fennozo.CRS.Windows.Services.HandoverProtocol;
using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices;
using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSData.Local;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Sentry;

namespace CRS.Tests.Support;

/// <summary>
/// The composition root as the program makes it: the registrations App.configureServices makes (it is private to the
/// WPF App, so they are made here in the same order with the same public pieces), then Startup.ConfigureServices and
/// the telemetry pipeline. What Windows answers through kernel32 (the region and language) is fixed: a German system.
/// </summary>
public static class AppServices
{
    public static ServiceCollection Register()
    {
        // ??= keeps an address that is already set and falls back to the local server only when
        // none is.
        AppConfiguration.Instance.GraphicServiceBaseAddress ??= StubServer.Url("graphic/");
        AppConfiguration.Instance.VehicleAccessServiceBaseAddress ??= StubServer.Url("vehicledata/");
        // With optional: false, a missing appsettings.json in the test output fails here rather
        // than leaving the AppSettings sections empty.
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), optional: false)
            .Build();
        var services = new ServiceCollection();
        services.AddLogging();
        // As Host.CreateDefaultBuilder.
        services.AddSingleton<IConfiguration>(configuration);

        // As App.configureServices.
        services
            .Configure<com.fennozo.CRS.Windows.AppSettingsOptions.AppSettings>(configuration.GetSection("AppSettings"))
            .Configure<com.fennozo.CRS.Windows.AppSettingsOptions.KeyVaultSecretNames>(configuration.GetSection("KeyVaultSecretNames"));
        services.AddHttpClientWithProxy();
        services.AddHttpClient<IHandoverProtocolApiClient, HandoverProtocolApiClient>()
            .UseSystemProxyServer();
        services.AddMemoryCache();
        services.AddTransient<IBearerTokenCache, BearerTokenCache>();
        services.AddTransient<AuthHeaderHandler>();
        services.AddTransient<DefaultHeadersHandler>();
        services.AddTransient<SentryHttpMessageHandler>();
        services.AddTransient<SentryService>();
        // Handlers added with AddHttpMessageHandler run in the order added, outermost first.
        // AddStandardResilienceHandler is added last, so its retries are sent from inside the
        // other handlers.
        services
            .AddHttpClient<ICrsBearerAuthenticationHttpClient, CrsBearerAuthenticationHttpClient>()
            .AddHttpMessageHandler<SentryHttpMessageHandler>()
            .UseSocketsHttpHandler()
            .UseSystemProxyServer()
            .AddStandardResilienceHandler();
        services
            .AddHttpClient<GraphicServiceHttpClient>(httpClient =>
            {
                // BaseAddress is read each time a client is created, and new Uri throws on null.
                // That is why the ??= lines above run before any client is resolved.
                httpClient.BaseAddress = new Uri(AppConfiguration.Instance.GraphicServiceBaseAddress);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }).AddHttpMessageHandler<AuthHeaderHandler>()
            .AddHttpMessageHandler<DefaultHeadersHandler>()
            .AddHttpMessageHandler<SentryHttpMessageHandler>()
            .UseSocketsHttpHandler()
            .UseSystemProxyServer()
            .AddStandardResilienceHandler();
        services
            .AddHttpClient<VehicleDataAccessServiceHttpClient>(httpClient =>
            {
                httpClient.BaseAddress = new Uri(AppConfiguration.Instance.VehicleAccessServiceBaseAddress);
            })
            .AddHttpMessageHandler<AuthHeaderHandler>()
            .AddHttpMessageHandler<DefaultHeadersHandler>()
            .AddHttpMessageHandler<SentryHttpMessageHandler>()
            .UseSocketsHttpHandler()
            .UseSystemProxyServer()
            .AddStandardResilienceHandler();
        services.AddTransient<ILocalCRSDataAccess, LocalCRSDataAccess>();
        services.AddTransient<IOnlineDataAccesService, OnlineDataAccessService>();
        services.AddSingleton<ILocalDataAccessService, LocalVehicleDataAccessService>();
        services.AddTransient<IDataAccessServiceRouter, DataAccessServiceRouter>();
        services.AddTransient<ILocalGraphicService, LocalGraphicService>();
        services.AddTransient<IRemoteGraphicService, RemoteGraphicService>();
        services.AddTransient<IGraphicServiceRouter, GraphicServiceRouter>();
        services.AddTransient<IAzureConfigurationService, AzureConfigurationService>();
        // The factory always hands out the shared TaskPoolScheduler.Default, so the transient
        // lifetime still yields one instance.
        services.AddTransient<IScheduler, TaskPoolScheduler>(_ => TaskPoolScheduler.Default);
        services.AddSingleton<IApplicationDispatcher, ApplicationDispatcher>();

        // Startup's registrations come after these. For a service registered in both, a single
        // resolve returns Startup's one.
        com.fennozo.CRS.Windows.Startup.ConfigureServices(services);

        TelemetryPipeline.AddCrsTelemetry(services, configuration, TelemetryBuildInfo.Current, null);

        // This is registered last, so it is the one a single resolve returns. Windows is never
        // asked for region and language.
        services.AddTransient(_ => Fake<ISystemSettingsInfoBusinessService>.Create((_, _) => new RegionalSystemSettings
        {
            RegionInfo = new SystemRegionInfo { Id = 39 },
            LanguageInfo = new SystemLanguageInfo { TwoLetterISO = "de" },
        }));

        // The collection is returned unbuilt so a test can add or replace registrations before
        // building the provider.
        return services;
    }
}
