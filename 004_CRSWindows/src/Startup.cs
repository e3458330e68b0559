/*
 * Registers the application's own types with the dependency-injection container by scanning this
 * assembly with Scrutor. Types are picked by a namespace prefix under com.fennozo.CRS.Windows and
 * by a name suffix. Each scan uses the Skip strategy, which leaves a service type alone if it is
 * already registered, so an earlier scan or registration wins over a later one. View models
 * register as themselves with singleton lifetime, and windows under Views as themselves with
 * transient lifetime. Helper functions and services register against their interfaces.
 */
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices;
using com.fennozo.CRS.Windows.Services.GraphicService;
using com.fennozo.BriviDex;
using Microsoft.Extensions.DependencyInjection;
using Scrutor;
using SkiaSharp;

namespace com.fennozo.CRS.Windows;

public static class Startup
{
    public static void ConfigureServices(IServiceCollection services)
    {
        // These names are excluded from the automatic service scan at the end.
        var ignoredAutoRegistrationServices = new[]
        {
            nameof(FennozoWebServicesAvailabilityChangedEventHandler),
            nameof(OnlineDataAccessService),
            nameof(LocalVehicleDataAccessService),

            nameof(LocalGraphicService),
            nameof(RemoteGraphicService),
        };

        // Matches names exactly and case-sensitively.
        bool IsIgnoredAutoRegistrationService(in string name)
            => ignoredAutoRegistrationServices
                .Contains(name, StringComparer.Ordinal);

        services.Scan(scan => scan
            .FromAssemblies(typeof(Startup).Assembly)
            .AddClasses(c => c.Where(e =>
                e.FullName.StartsWith($"{nameof(com)}.{nameof(fennozo)}.{nameof(CRS)}.{nameof(Windows)}.", StringComparison.CurrentCulture) &&
                e.Name.EndsWith("ViewModel", StringComparison.CurrentCulture)))
            .UsingRegistrationStrategy(RegistrationStrategy.Skip)
            .AsSelf()
            .WithSingletonLifetime());

        services.Scan(scan => scan
            .FromAssemblies(typeof(Startup).Assembly)
            .AddClasses(c => c.Where(e =>
                e.FullName.StartsWith($"{nameof(com)}.{nameof(fennozo)}.{nameof(CRS)}.{nameof(Windows)}.Views.", StringComparison.CurrentCulture) &&
                e.Name.EndsWith("Window", StringComparison.CurrentCulture)))
            .UsingRegistrationStrategy(RegistrationStrategy.Skip)
            .AsSelf()
            .WithTransientLifetime());

        // Network-status helpers are singletons, unlike the other helpers, so every consumer
        // shares one instance.
        services.Scan(scan => scan
            .FromAssemblies(typeof(Startup).Assembly)
            .AddClasses(c => c.Where(e =>
                e.FullName.StartsWith($"{nameof(com)}.{nameof(fennozo)}.{nameof(CRS)}.{nameof(Windows)}.HelperFunctions.", StringComparison.CurrentCulture) &&
                e.Name.EndsWith($"NetworkStatusHelperFunctions", StringComparison.CurrentCulture)))
            .UsingRegistrationStrategy(RegistrationStrategy.Skip)
            .AsImplementedInterfaces()
            .WithSingletonLifetime());

        services.Scan(scan => scan
            .FromAssemblies(typeof(Startup).Assembly)
            .AddClasses(c => c.Where(e =>
                e.FullName.StartsWith($"{nameof(com)}.{nameof(fennozo)}.{nameof(CRS)}.{nameof(Windows)}.HelperFunctions.", StringComparison.CurrentCulture) &&
                e.Name.EndsWith($"{nameof(HelperFunctions)}", StringComparison.CurrentCulture) &&
                !e.Name.Equals($"NetworkStatusHelperFunctions", StringComparison.CurrentCulture)))
            .UsingRegistrationStrategy(RegistrationStrategy.Skip)
            .AsImplementedInterfaces()
            .WithTransientLifetime());

        services.Scan(scan => scan
            .FromAssemblies(typeof(Startup).Assembly)
            .AddClasses(c =>
                c.Where(e =>
                    e.FullName.StartsWith($"{nameof(com)}.{nameof(fennozo)}.{nameof(CRS)}.{nameof(Windows)}.Services.", StringComparison.CurrentCulture) &&
                    (e.Name.EndsWith("Service", StringComparison.CurrentCulture) && !IsIgnoredAutoRegistrationService(e.Name) ||
                     e.Name.EndsWith("ApiClient", StringComparison.CurrentCulture) ||
                     e.Name.EndsWith("Handler", StringComparison.CurrentCulture) ||
                     e.Name.EndsWith($"{nameof(Task)}", StringComparison.CurrentCulture)))).UsingRegistrationStrategy(RegistrationStrategy.Skip)
            .AsImplementedInterfaces()
            .WithSingletonLifetime());
    }
}
