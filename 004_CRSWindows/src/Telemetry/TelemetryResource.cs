using System;
using System.Collections.Generic;
using com.fennozo.CRSGlobals.Constants.Enums;
using OpenTelemetry.Resources;

namespace com.fennozo.CRS.Windows.Telemetry;

/// <summary>
/// Builds the telemetry resource.
/// The binaries carry only what a running process knows about itself; the deployment layer (the OTel Collector) injects the host and OS attributes.
/// </summary>
internal static class TelemetryResource
{
    /// <summary>
    /// The service.name resource attribute.
    /// </summary>
    public const string ServiceName = "crs-windows";

    /// <summary>
    /// The service.namespace resource attribute.
    /// </summary>
    public const string ServiceNamespace = "crs";

    /// <summary>
    /// The team resource attribute.
    /// </summary>
    public const string Team = "crs";

    /// <summary>
    /// The resource attribute naming the build variant, paired with crs.public_release.
    /// </summary>
    public const string BuildVariantAttribute = "crs.build_variant";

    /// <summary>
    /// The community-namespace edition resource attribute resolved at SDK build time.
    /// Not a semconv namespace attribute, so it stays crs.*.
    /// </summary>
    public const string EditionAttribute = "crs.edition";

    /// <summary>
    /// The community-namespace release-channel resource attribute.
    /// </summary>
    public const string PublicReleaseAttribute = "crs.public_release";

    /// <summary>
    /// Adds the service attributes to the supplied resource builder.
    /// </summary>
    /// <param name="resource">The resource builder configured by the SDK.</param>
    /// <param name="build">The binary's build-identity facts, which supply the release channel, the backend environment, and the build variant the resource carries.</param>
    /// <param name="instanceId">The per-process service.instance.id, a fresh GUID chosen once per run.</param>
    /// <returns>The same <paramref name="resource"/> instance so the call can be chained.</returns>
    public static ResourceBuilder Configure(ResourceBuilder resource, TelemetryBuildInfo build, string instanceId)
    {
        return resource.Clear()

            // The SDK identity attributes, then the service attributes.
            .AddTelemetrySdk()
            .AddService(
                serviceName: ServiceName,
                serviceNamespace: ServiceNamespace,
                serviceVersion: build.ServiceVersion,
                autoGenerateServiceInstanceId: false,
                serviceInstanceId: instanceId)
            .AddAttributes(new Dictionary<string, object>
            {
                {"deployment.environment", build.BackendEnvironment},
                {PublicReleaseAttribute, build.IsPublicRelease},
                {"solmevel.team", Team},

                // The commercial product lives in this attribute, not in its symbol footprint.
                { BuildVariantAttribute, build.BuildVariant}
            })

            // The edition is detected at runtime (the activation license can change
            // under a running process), resolved through the DI provider at
            // resource-build time.
            .AddDetector(services => new EditionDetector(services));
    }

    /// <summary>
    /// Maps an activation product to its edition value.
    /// </summary>
    /// <param name="product">The product the activation license grants, absent when there is no activation to read.</param>
    /// <returns>The edition value: Lite, Basic, Full, Rental Service Agent, or Unknown when the product is absent or unmapped.</returns>
    public static string EditionOf(CRSProduct? product)
    {
        return product switch
        {
            CRSProduct.CRS_PRODUCTID_STD_LITE or CRSProduct.CRS_PRODUCTID_RDW_LITE or CRSProduct.CRS_PRODUCTID_VIN_LITE or CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE => "lite",
            CRSProduct.CRS_PRODUCTID_STD_FULL or CRSProduct.CRS_PRODUCTID_RDW or CRSProduct.CRS_PRODUCTID_VIN or CRSProduct.CRS_PRODUCTID_RDW_PLUS => "full",
            CRSProduct.CRS_PRODUCTID_STD_BASIC => "basic",
            CRSProduct.CRS_PRODUCTID_STD_RSA or CRSProduct.CRS_PRODUCTID_RDW_RSA => "rsa",
            _ => "unknown",
        };
    }

    /// <summary>
    /// Detects the edition value from the activation product each time the SDK builds its resource.
    /// </summary>
    private sealed class EditionDetector(IServiceProvider services) : IResourceDetector
    {
        /// <summary>
        /// Builds the resource carrying the current edition value.
        /// </summary>
        /// <returns>A resource with the crs.edition value the activation license currently grants.</returns>
        public Resource Detect()
        {
            string edition;
            try
            {
                // The provider is the one the SDK is building from.
                edition = EditionOf(((ITelemetryEditionSource?)services.GetService(typeof(ITelemetryEditionSource)))?.GetProduct());
            }
            catch (Exception)
            {
                // Telemetry is never load-bearing: losing it is acceptable.
                edition = EditionOf(default);
            }

            return new Resource(new Dictionary<string, object>
            {
                {EditionAttribute, edition},
            });
        }
    }
}
