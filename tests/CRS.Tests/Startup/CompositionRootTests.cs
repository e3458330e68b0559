using System.Net.Http;
using com.fennozo.CRS.Windows;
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
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRSAppConfiguration;
using CRS.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Sentry;

namespace CRS.Tests.Startup;

/// <summary>
/// The composition root (<see cref="AppServices"/>): every non-WPF service a job needs must be built from it.
/// </summary>
[Collection(nameof(AppConfiguration))]
public class CompositionRootTests
{
    /// <summary>
    /// Each type must resolve from the registrations. A service a job needs has to be listed here
    /// to be checked.
    /// </summary>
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

        // Failures are collected rather than thrown at once, so one run reports every service that
        // cannot be built.
        foreach (var service in JobServices)
        {
            try
            {
                // GetRequiredService throws when a type, or one of its dependencies, is not
                // registered or cannot be constructed.
                Assert.NotNull(provider.GetRequiredService(service));
            }
            catch (Exception exception)
            {
                failures.Add($"{service.Name}: {exception.GetType().Name}: {exception.Message}");
            }
        }

        // The message lists each failure on its own line.
        Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
    }

    /// <summary>
    /// A new provider is built each time, and the test's using disposes it.
    /// </summary>
    private static ServiceProvider BuildProvider() => AppServices.Register().BuildServiceProvider();
}
