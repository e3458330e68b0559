/*
 * Start argument telling a download view model whether the startup update check already ran.
 */
using com.fennozo.CRS.Windows.Models.Downloads;

namespace com.fennozo.CRS.Windows.Models.StartArguments
{
    public interface IDownloadViewModelStartArguments 
    {
        bool CheckedForUpdatesOnStartup { get; }
    }
}
