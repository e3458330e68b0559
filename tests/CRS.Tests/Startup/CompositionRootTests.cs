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
using CRS.Tests.Support;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Sentry;

namespace CRS.Tests.Startup;

/// <summary>
/// The composition root: the registrations App.configureServices makes (it is private to the WPF App, so they are
/// made here in the same order with the same public pieces), then Startup.ConfigureServices and the telemetry
/// pipeline; every non-WPF service a job needs must be built from it.
/// </summary>
[Collection(nameof(AppConfiguration))]
public class CompositionRootTests
{
    private static readonly Type[] JobServices =
    [
        typeof(ICRSPreferenceService),
        typeof(IActivationHelperFunctions),
        typeof(IDeviceHelperFunctions),
        typeof(IFileSystemService),
        typeof(IDataAccessServiceRouter),
        typeof(IGraphicServiceRouter),
        typeof(ILocalDataAccessService),
        typeof(IOnlineDataAccesService),
        typeof(ILocalGraphicService),
        typeof(IRemoteGraphicService),
        typeof(IBearerTokenCache),
        typeof(ICrsBearerAuthenticationHttpClient),
        typeof(IHandoverProtocolApiClient),
        typeof(IAzureConfigurationService),
        typeof(IStartupUriService),
        typeof(IAutomaticActivationService),
        typeof(ICRSMediatorService),
        typeof(AuthHeaderHandler),
        typeof(DefaultHeadersHandler),
        typeof(SentryHttpMessageHandler),
        typeof(SentryService),
        typeof(GraphicServiceHttpClient),
        typeof(VehicleDataAccessServiceHttpClient),
        typeof(ICrsTelemetry),
        typeof(ITelemetryEditionSource),
        typeof(TelemetryHolder),
        typeof(IHttpClientFactory),
    ];

    [Fact]
    public void CompositionRoot_BuildsEveryServiceAJobNeeds()
    {
        using var provider = BuildProvider();
        var failures = new List<string>();

        foreach (var service in JobServices)
        {
            try
            {
                Assert.NotNull(provider.GetRequiredService(service));
            }
            catch (Exception exception)
            {
                failures.Add($"{service.Name}: {exception.GetType().Name}: {exception.Message}");
            }
        }

        Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
    }

    private static ServiceProvider BuildProvider()
    {
        AppConfiguration.Instance.GraphicServiceBaseAddress ??= StubServer.Url("graphic/");
        AppConfiguration.Instance.VehicleAccessServiceBaseAddress ??= StubServer.Url("vehicledata/");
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
        services
            .AddHttpClient<ICrsBearerAuthenticationHttpClient, CrsBearerAuthenticationHttpClient>()
            .AddHttpMessageHandler<SentryHttpMessageHandler>()
            .UseSocketsHttpHandler()
            .UseSystemProxyServer()
            .AddStandardResilienceHandler();
        services
            .AddHttpClient<GraphicServiceHttpClient>(httpClient =>
            {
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
        services.AddTransient<IScheduler, TaskPoolScheduler>(_ => TaskPoolScheduler.Default);
        services.AddSingleton<IApplicationDispatcher, ApplicationDispatcher>();

        com.fennozo.CRS.Windows.Startup.ConfigureServices(services);

        TelemetryPipeline.AddCrsTelemetry(services, configuration, TelemetryBuildInfo.Current, null);

        // The Windows region and language come from kernel32, which this machine lacks: a German system answers.
        services.AddTransient(_ => Fake<ISystemSettingsInfoBusinessService>.Create((_, _) => new RegionalSystemSettings
        {
            RegionInfo = new SystemRegionInfo { Id = 39 },
            LanguageInfo = new SystemLanguageInfo { TwoLetterISO = "de" },
        }));

        return services.BuildServiceProvider();
    }
}
