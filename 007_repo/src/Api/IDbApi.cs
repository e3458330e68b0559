/*
 * Contract for loading a database config file and comparing it with a current database version;
 * DownloadApi treats the string argument as a config path.
 */
using com.fennozo.DrasaZo.Models;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.DrasaZo.Api
{
    public interface IDbApi
    {
        Task<IDatabaseUpdateCheckResult> CheckAvailableDatabaseUpdates(string currentDatabaseVersion, string dataConfigPath, CancellationToken cancellationToken);

        Task<IDataConfig> RetrieveDatabaseConfigFile(string dataReleaseVersion, CancellationToken cancellationToken);

    }
}
