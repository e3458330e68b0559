using System;
using System.Collections.Generic;
using System.Net.Http;
using com.fennozo.CRS.Windows.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using OpenTelemetry;
using OpenTelemetry.Exporter;
using OpenTelemetry.Metrics;
using OpenTelemetry.Resources;

namespace com.fennozo.CRS.Windows.Telemetry;

/// <summary>
/// Setup entrypoint.
/// </summary>
public static class TelemetryPipeline
{
    /// <summary>
    /// The name of the HTTP client that exports metrics.
    /// </summary>
    private const string OtlpHttpClientName = "crs-telemetry-otlp";

    /// <summary>
    /// The meters covering the domain instruments, one per namespace the contract inherits from
    /// Solmevel.OtelSemConv:otel.*, http.*, polly.*.
    /// </summary>
    public static IReadOnlyList<string> Meters { get; } =
    [
        // The Solmevel namespace conventions (otel.*, crs.* community instruments).
        "Solmevel.OtelSemConv",

        // http.client.request.duration.
        "System.Net.Http",

        // polly.* outbound resilience.
        "Polly",
    ];

    /// <summary>
    /// The standard instruments on the http namespace the contract drops.
    /// </summary>
    private static readonly string[] DroppedInstruments =
    [
        "http.client.active_requests",
        "http.client.open_connections",
    ];

    /// <summary>
    /// Registers the telemetry pipeline with the container.
    /// </summary>
    /// <param name="services">The service collection to register with.</param>
    /// <param name="configuration">The app's configuration, supplying the bound binding options.</param>
    /// <param name="build">The binary's build facts, which resolve the endpoint and the resource.</param>
    /// <param name="exporterOverride">
    /// A test seam replacing the default OTLP/HTTP exporter. The program passes null.
    /// </param>
    /// <returns>The same <paramref name="services"/> instance so the call can be chained.</returns>
    public static IServiceCollection AddCrsTelemetry(this IServiceCollection services, IConfiguration configuration, TelemetryBuildInfo build, Func<IServiceProvider, BaseExporter<Metric>>? exporterOverride = null)
    {
        // The shared accumulator of completed on-period capture phases. It outlives every
        // on-period and is registered before the instruments, which hold it.
        services.TryAddSingleton<OnPeriodState>();

        // The helper facade is registered before Start(), so an early call can never resolve a
        // null.
        services.TryAddSingleton<ICrsTelemetry>(provider => new CrsTelemetry(
            TimeProvider.System,
            provider.GetRequiredService<OnPeriodState>()));

        // The screen dwell tracker. It reaches the facade resolved from the container, and its
        // time since process start default is windows-specific.
        services.TryAddSingleton<ScreenTracker>(provider => new ScreenTracker(
            provider.GetRequiredService<ICrsTelemetry>(),
            TimeProvider.System,
            ScreenTracker.TimeSinceProcessStart,
            provider.GetRequiredService<OnPeriodState>()));

        // One lookup recorder shared by the main-window and favourites entry points, so the
        // three vehicle lookup span names and both recording paths stay in one place.
        services.TryAddSingleton<VehicleLookupRecorder>();

        // A missing Telemetry section binds to null, so the defaults of a new TelemetryOptions
        // apply.
        var options = configuration.GetSection("Telemetry").Get<TelemetryOptions>() ?? new();

        // The endpoint the exporter auto-suffixes to <endpoint>/v1/metrics.
        var endpoint = ResolveEndpoint(options, build);
        // Zero or negative settings are raised to one second, so 0 becomes 1s and 30 stays 30s. A
        // zero timeout would make setting HttpClient.Timeout throw when the client is configured.
        var exportTimeout = TimeSpan.FromSeconds(Math.Max(1, options.ExportTimeoutSeconds));
        // This is raised the same way, so the reader never gets a zero export interval.
        var exportInterval = TimeSpan.FromSeconds(Math.Max(1, options.ExportIntervalSeconds));

        // The edition comes from the activation license owned by this app.
        services.TryAddSingleton<ITelemetryEditionSource, ActivationEditionSource>();

        // The JWT bearer token for the shared ingest endpoint, one per process and read at
        // call time, so a fresh token always goes without rebuilding the client.
        services.TryAddSingleton<ExportBearerToken>();

        // The bearer-attaching message handler, transient to respect its single-use
        // HttpMessageInvoker state.
        services.TryAddTransient<BearerTokenExportHandler>();

        // The client timeout equals the exporter's own timeout, so both give up at the same point.
        services.AddHttpClient(OtlpHttpClientName, client => client.Timeout = exportTimeout)
            .AddHttpMessageHandler<BearerTokenExportHandler>()
            .RemoveAllLoggers();

        // This is generated once per registration and captured by the on-period factory, so every
        // on-period this process builds reports the same instance id.
        var instanceId = Guid.NewGuid().ToString();

        // An on-period can only be built when an exporter override is supplied or the endpoint
        // is encrypted or on the local host; otherwise no provider is built, no exporter is
        // issued, and the meters stay no-op.
        var canExport = exporterOverride is not null || IsEncryptedOrLoopback(endpoint);
        // This is a factory rather than an instance, so BuildOnPeriod calls it once per on-period
        // and each reader gets a new exporter.
        Func<IServiceProvider, BaseExporter<Metric>> exporter = exporterOverride
            ?? (provider => CreateOtlpExporter(provider, endpoint, exportTimeout));

        // canExport is fixed here at registration. When it is false, the holder's factory returns
        // null for every on-period, and the endpoint is not checked again later.
        services.TryAddSingleton<TelemetryHolder>(provider => new TelemetryHolder(
            new UsageMetricsGate(options, build, provider.GetRequiredService<ICRSPreferenceService>()),
            provider.GetRequiredService<ICRSPreferenceService>(),
            provider,
            provider.GetRequiredService<OnPeriodState>(),
            app => canExport
                ? BuildOnPeriod(app, build, instanceId, exporter, exportInterval, exportTimeout)
                : null,
            provider.GetService<Microsoft.Extensions.Logging.ILogger<TelemetryHolder>>()));

        return services;
    }

    /// <summary>
    /// Resolves the telemetry owners at runtime start on the UI thread, so the activation
    /// edition and the usage metrics preference are read and seeded before the first screen.
    /// </summary>
    /// <param name="services">The container the program built.</param>
    public static void Prepare(IServiceProvider services)
    {
        // Any exception from resolution or Start is swallowed, so startup goes on without
        // telemetry.
        try
        {
            // Resolving the singleton is the whole of the edition source's work; it reads the
            // activation persisted layer only here, inside its own guard.
            _ = services.GetService<ITelemetryEditionSource>();
            // GetService returns null when the holder was never registered, and Start is then
            // skipped.
            services.GetService<TelemetryHolder>()?.Start();
        }
        catch (Exception)
        {
            // Telemetry is never load-bearing: losing it is acceptable.
        }
    }

    /// <summary>
    /// Ends the on-period: the close pass flushes when the app exits.
    /// Bounded and best-effort.
    /// </summary>
    /// <param name="services">The container the program built.</param>
    /// <param name="timeout">
    /// How long the close waits for the in-flight export and the final export.
    /// </param>
    public static void Flush(IServiceProvider services, TimeSpan timeout)
    {
        // This follows the same rule as Prepare, so a failing close cannot block app exit.
        try
        {
            // The closing screen observation must be recorded first, or its dwell would join
            // the on-period foreground time when the meter provider is disposed below.
            services.GetService<ScreenTracker>()?.AppClosing();

            // The close observations must land inside the on-period, so they go in before
            // the holder ends it and disposes the provider, never to no-op instruments after.
            (services.GetService<ICrsTelemetry>() as CrsTelemetry)?.AppClosing();

            // The timeout bounds only the holder's close, not the two AppClosing calls above.
            services.GetService<TelemetryHolder>()?.Flush(timeout);
        }
        catch (Exception)
        {
            // Telemetry is never load-bearing: losing it is acceptable.
        }
    }

    /// <summary>
    /// Builds one on-period's meter provider over a fresh reader, wired with the resource,
    /// the domain meters, the histogram view and the dropped instruments.
    /// </summary>
    private static OnPeriod BuildOnPeriod(IServiceProvider app, TelemetryBuildInfo build, string instanceId, Func<IServiceProvider, BaseExporter<Metric>> exporter, TimeSpan exportInterval, TimeSpan exportTimeout)
    {
        var builder = Sdk.CreateMeterProviderBuilder()

            // Hands the edition source to the provider being built, where the resource
            // detector resolves it.
            .ConfigureServices(services =>
            {
                // This is resolved from the app container, not from the provider being built. When
                // the app has none registered, nothing is added.
                var editionSource = app.GetService<ITelemetryEditionSource>();
                if (editionSource is not null)
                {
                    services.AddSingleton(editionSource);
                }
            })
            .ConfigureResource(resource => TelemetryResource.Configure(resource, build, instanceId))
            .AddMeter([.. Meters])

            // The data release download duration carries buckets sized for long downloads.
            .AddView("app.data_release.download.duration", new ExplicitBucketHistogramConfiguration
            {
                Boundaries = [1, 5, 10, 30, 60, 120, 300, 600, 900, 1200, 1800, 2700, 3600, 5400, 7200],
            });

        // The instruments this instrumentation creates but the contract excludes:
        // the connection-occupancy pair of http.
        foreach (var instrument in DroppedInstruments)
            builder.AddView(instrument, MetricStreamConfiguration.Drop);

        // Interval and timeout are passed in milliseconds, so 60 seconds becomes 60000. Cumulative
        // temporality means each export carries totals since this provider started, not deltas.
        var reader = new DiscardableReader(exporter(app), (int)exportInterval.TotalMilliseconds, (int)exportTimeout.TotalMilliseconds)
        {
            TemporalityPreference = MetricReaderTemporalityPreference.Cumulative,
        };

        var provider = builder
            .AddReader(reader)
            .Build();

        return new OnPeriod(provider, reader);
    }

    /// <summary>
    /// The endpoint the OTLP metric exporter targets for the given build facts.
    /// </summary>
    /// <param name="options">The binding options, whose non-blank endpoint is the highest authority over the build's environment.</param>
    /// <param name="build">The binary's build facts supplying the backend environment the endpoint is resolved from when no option is set.</param>
    /// <returns>The endpoint URL the exporter auto-suffixes with the metrics path.</returns>
    private static string ResolveEndpoint(TelemetryOptions options, TelemetryBuildInfo build)
    {
        // Whitespace counts as unset, so a blank override falls through to the build's environment
        // default.
        if (!string.IsNullOrWhiteSpace(options.OtlpEndpoint))
        {
            // The null-forgiving operator only satisfies the compiler, because the check above
            // already excludes null.
            return options.OtlpEndpoint!;
        }

        // This is used whenever no option is set, and the environment comes from the build, not
        // from configuration.
        return TelemetryEnvironment.DefaultEndpoint(build.BackendEnvironment);
    }

    /// <summary>
    /// Whether the endpoint targets a remote backend over an encrypted channel or the local host.
    /// </summary>
    /// <param name="endpoint">The absolute endpoint URL the app is about to export to.</param>
    /// <returns>True when the endpoint uses HTTPS or HTTP on a loopback host; false otherwise, including when it isn't an absolute URL.</returns>
    private static bool IsEncryptedOrLoopback(string endpoint)
        => Uri.TryCreate(endpoint, UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttps || (uri.Scheme == Uri.UriSchemeHttp && uri.IsLoopback));

    /// <summary>
    /// Builds the production OTLP/HTTP exporter pointed at the endpoint, its export
    /// HTTP calls routed through the named client instead of the SDK's bare one.
    /// </summary>
    private static OtlpMetricExporter CreateOtlpExporter(IServiceProvider provider, string endpoint, TimeSpan exportTimeout) => new(new OtlpExporterOptions
    {
        Endpoint = new Uri(endpoint),
        Protocol = OtlpExportProtocol.HttpProtobuf,
        TimeoutMilliseconds = (int)exportTimeout.TotalMilliseconds,
        HttpClientFactory = () => provider.GetRequiredService<IHttpClientFactory>().CreateClient(OtlpHttpClientName)
    });
}
