using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess
{
    /// <summary>
    /// Vehicle data access: the steps of the manual selection and the look-ups by CRS id, OEM id and QR code.
    /// </summary>
    public interface IDataAccessService
    {
        /// <summary>
        /// Must complete before the other members. The local implementation opens its database and
        /// loads the subscription here.
        /// </summary>
        Task Initialise();

        /// <summary>
        /// The manual selection runs Make, Model, ModelInfo, ExtraModelInfo, BodyStyle,
        /// BodyStyleInfo, RooftopType and ModelYear, then GetVehicle. Each step takes every choice
        /// made before it, so changing an earlier choice invalidates the later lists.
        /// </summary>
        Task<List<Make>> GetMakes(VehicleType vt, DBRegion region, CancellationToken cancellationToken = default);

        Task<List<Model>> GetModels(Make make, bool isWorstCase, VehicleType vt, DBRegion region, CancellationToken cancellationToken = default);

        Task<List<ModelInfo>> GetModelInfos(bool worst_case, Make make, Model model, VehicleType vt, DBRegion region, CancellationToken cancellationToken = default);

        Task<List<ExtraModelInfo>> GetExtraModelInfos(Make make, Model model, ModelInfo modelInfo, VehicleType vt, DBRegion region, CancellationToken cancellationToken = default);

        Task<List<BodyStyle>> GetBodyStyles(Make make, Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo, VehicleType vt, DBRegion region, CancellationToken cancellationToken = default);

        Task<List<BodyStyleInfo>> GetBodyStyleInfos(Make make, Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo, BodyStyle bodyStyle, VehicleType vt, DBRegion region, CancellationToken cancellationToken = default);

        Task<List<RooftopType>> GetRooftopTypes(Make make, Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo, BodyStyle bodyStyle, BodyStyleInfo bodyStyleInfo, VehicleType vehicle_type, DBRegion region, CancellationToken cancellationToken = default);

        Task<List<ModelYear>> GetModelYears(bool show_uk_identifyer, Make make, Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo, BodyStyle bodyStyle, BodyStyleInfo bodyStyleInfo, RooftopType rooftopType, VehicleType vt, DBRegion region, CancellationToken cancellationToken = default);

        /// <summary>
        /// The local implementation returns null unless the full selection matches exactly one
        /// vehicle.
        /// </summary>
        Task<Vehicle> GetVehicle(Make make, Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo, BodyStyle bodyStyle, BodyStyleInfo bodyStyleInfo, RooftopType rooftopType, ModelYear modelYear, VehicleType vt, DBRegion region, CancellationToken cancellationToken = default);

        Task<IReadOnlyList<SearchVehicle>> GetAllSearchVehiclesAsync(DBRegion region, CancellationToken cancellationToken = default);

        /// <summary>
        /// region is optional for the look-ups by OEM id, QR code and CRS id.
        /// </summary>
        Task<IReadOnlyList<Vehicle>> GetVehiclesByOemId(string oemId, DBRegion? region = null, CancellationToken cancellationToken = default);

        Task<IReadOnlyList<Vehicle>> GetVehiclesByQrCode(string qrCode, DBRegion? region = null, CancellationToken cancellationToken = default);

        Task<Vehicle> GetVehicleByCrsId(uint recId, DBRegion? region = null, CancellationToken cancellationToken = default);

        Task<IReadOnlyList<VehicleType>> GetAvailableVehicleTypesForRegion(DBRegion region, CancellationToken cancellationToken = default);

        Task<string> GetCurrentDatabaseVersion();
    }
}
