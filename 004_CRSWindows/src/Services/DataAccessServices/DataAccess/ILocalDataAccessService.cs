using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess
{
    /// <summary>
    /// <see cref="IDataAccessService"/> over the local database, with what only the local database holds.
    /// </summary>
    public interface ILocalDataAccessService : IDataAccessService
    {
        Task<List<VersionHistory>> GetVersionHistory();

        Task<IReadOnlyList<VehicleGraphic>> GetVehicleFileList();

        Dictionary<long, string> GetStdText(CRSLocale locale);

        Dictionary<long, string> GetAttText(CRSLocale locale);

        /// <summary>
        /// Returns one element per id, in the order of rec_ids, with duplicates repeated.
        /// </summary>
        Task<IReadOnlyList<UpdateManagementVehicle>> GetUpdateManagementVehicles(List<uint> rec_ids);

        Task<VehicleWithGraphic> GetVehicleWithGraphDataById(uint rec_id, CancellationToken cancellationToken = default);

        Task<string> GetReleaseVersionAsync();

        Task<IReadOnlyList<FuelType>> GetModelSpecificTranslatedCrsFuelTypes(Model model, uint region_id, string vehicle_file_nr);
    }
}
