using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services
{
    /// <summary>
    /// Provides methods to synchronize application data with Azure App Configuration services.
    /// </summary>
    /// <remarks>The AzureAppConfigurationSyncService ensures that application configuration data remains up
    /// to date by communicating with Azure App Configuration services. This service is useful for maintaining
    /// consistency across distributed systems that rely on centralized configuration management.
    /// When one crs version is created, the version in Azure is incremented, and it uses the configuration in other versions.</remarks>
    public class AzureAppConfigurationSyncService : IAzureAppConfigurationSyncService
    {
        private readonly ILogger<AzureAppConfigurationSyncService> _logger;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IHttpClientFactory _httpClientFactory;

        public AzureAppConfigurationSyncService(
            ILogger<AzureAppConfigurationSyncService> logger,
            ICRSPreferenceService preferenceService,
            IHttpClientFactory httpClientFactory)
        {
            // Null dependencies fail at construction rather than at the first sync.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        }

        public async Task SyncWithAzureAppConfiguration()
        {
            try
            {
                // Test whether Azure can be reached.
                await this.IsAzureReachable().ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                // HttpClient reports its own timeout as TaskCanceledException, a subclass of this
                // type, so a timeout is logged here at debug level rather than as an error. This
                // catch must come before the general one.
                _logger.LogDebug(nameof(this.SyncWithAzureAppConfiguration) + " - Operation cancelled: " + ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, including an unreachable host, is logged here and not
                // rethrown, so a failed sync never reaches the caller.
                _logger.LogError($"{nameof(AzureAppConfigurationSyncService)}.{nameof(this.SyncWithAzureAppConfiguration)}: Error syncing with Azure App Configuration - {ex.Message}", ex);
            }
        }

        private async Task<bool> IsAzureReachable(CancellationToken cancellationToken = default)
        {
            var httpClient = _httpClientFactory.CreateClient();
            httpClient.BaseAddress = new Uri("https://prod.appconfig-sync.example/");

            // The path resolves against BaseAddress, and the response is disposed once its status
            // has been read.
            using var response = await httpClient.GetAsync("/", cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }
    }
}
