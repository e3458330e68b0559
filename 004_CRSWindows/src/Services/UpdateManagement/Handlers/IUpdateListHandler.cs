/*
 * Declares a handler that turns a database version into an update list result. It holds the
 * services, raw content, parsed update document and filtered vehicle list it works with, plus a
 * successor reference so handlers can be linked one after another.
 */
namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
    public interface IUpdateListHandler
    {
        com.fennozo.CRS.Windows.HelperFunctions.IActivationHelperFunctions ActivationHelperFunctions { get; }
        Microsoft.Extensions.Logging.ILogger ALogger { get; set; }
        com.fennozo.CRS.Windows.Services.FileSystem.IFileSystemService FileSystemService { get; set; }
        com.fennozo.CRS.Windows.HelperFunctions.IDeviceHelperFunctions DeviceHelperFunctions { get; }
        System.Collections.Generic.IEnumerable<com.fennozo.CRS.Windows.Models.Updates.vehicle_info> FilteredUpdateList { get; set; }
        com.fennozo.CRS.Windows.Services.ICRSPreferenceService PreferenceService { get; }
        string RawContent { get; set; }
        /// <summary>
        /// Asynchronously produces the update list result for the given database version string.
        /// </summary>
        System.Threading.Tasks.Task<com.fennozo.CRS.Windows.Services.UpdateManagement.Models.IUpdateListResult> HandleAsync(string databaseVersion);
        /// <summary>
        /// Sets the next handler; the Successor property below also has its own getter and setter
        /// for a handler reference.
        /// </summary>
        void SetSuccessor(com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers.IUpdateListHandler updateListHandler);
        com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers.IUpdateListHandler Successor { get; set; }
        com.fennozo.CRS.Windows.Models.Updates.UpdateListDoc UpdateListDoc { get; set; }
        bool InLiteEdition { get; set; }
        com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess.ILocalDataAccessService DataAccessService { get; set; }
    }
}
