namespace com.fennozo.CRS.Windows.Services.UpdateManagement
{
    /// <summary>
    /// Entry point that processes the vehicle update list for the given database version.
    /// </summary>
    public interface IProcessVehicleUpdateListBusinessService
    {
        System.Threading.Tasks.Task<com.fennozo.CRS.Windows.Services.UpdateManagement.Models.IUpdateListResult> ExecuteAsync(string databaseVersion);
    }
}
