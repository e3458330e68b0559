/*
 * App update result carrying the offered version and a download info URL.
 */
namespace com.fennozo.DrasaZo.Models
{
    public interface IAppUpdateCheckResult: IUpdateCheckResult
    {
        string AppUpdateVersion { get; set; }

        string DownloadInfoUrl { get; set; }
    }
}
