/*
 * Single async operation that syncs settings with Azure App Configuration.
 */
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services
{
    public interface IAzureAppConfigurationSyncService
    {
        public Task SyncWithAzureAppConfiguration();
    }
}
