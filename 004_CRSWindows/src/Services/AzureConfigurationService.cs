using System;
using System.Threading;
using System.Threading.Tasks;
using Azure;
using Azure.Data.AppConfiguration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services
{
    /// <summary>
    /// Reads configuration values by key from Azure App Configuration. The store's connection string is the
    /// setting AppSettings:AppConfigurationConnectionString.
    /// </summary>
    public class AzureConfigurationService : IAzureConfigurationService
    {
        private readonly ILogger<AzureConfigurationService> _logger;
        private readonly IConfiguration _configuration;

        public AzureConfigurationService(ILogger<AzureConfigurationService> logger, IConfiguration configuration)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Gets the value of a key, or null if the store holds no such key.
        /// </summary>
        public async Task<string> GetConfigurationByKeyAsync(string key, CancellationToken token = default)
        {
            // A new client is made on every call. A missing or malformed connection string throws
            // here, outside the try, straight to the caller.
            var client = new ConfigurationClient(_configuration["AppSettings:AppConfigurationConnectionString"]);

            try
            {
                ConfigurationSetting setting = await client.GetConfigurationSettingAsync(key, cancellationToken: token).ConfigureAwait(false);
                return setting.Value;
            }
            catch (RequestFailedException ex) when (ex.Status == 404)
            {
                _logger.LogInformation($"{nameof(GetConfigurationByKeyAsync)}:: key {key} not found");
                return null;
            }
        }
    }
}
