namespace com.fennozo.CRS.Windows.Services.SoftwareUpdateManagement
{
    using System.Threading.Tasks;

    /// <summary>
    /// Executing the installer after the update was downloaded
    /// </summary>
    public interface IInstallSoftwareUpdatesBusinessService
    {
        /// <summary>
        /// Run installer asynchronously
        /// </summary>
        /// <param name="updateFileLocation">Location of the msi file to be installed</param>
        Task ExecuteAsync(string updateFileLocation);
    }
}
