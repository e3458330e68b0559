using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services
{
    public interface IAzureConfigurationService
    {
        /// <summary>
        /// Looks up one configuration value by its key; cancellable through token.
        /// </summary>
        Task<string> GetConfigurationByKeyAsync(string key, CancellationToken token = default);
    }
}
