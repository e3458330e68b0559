/*
 * Contract for loading an app config file by path and type and checking it against the current app
 * and system versions.
 */
using com.fennozo.DrasaZo.Models;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.DrasaZo.Api
{
    public interface ISoftwareApi
    {
        Task<IAppUpdateCheckResult> CheckAvailableAppUpdateAsync(string appConfigPath, int appConfigType, string systemVersion, CancellationToken cancellationToken);

        Task<IAppConfig> RetrieveAppConfigAsync(string appConfigPath, int appConfigType, CancellationToken cancellationToken);
    }
}
