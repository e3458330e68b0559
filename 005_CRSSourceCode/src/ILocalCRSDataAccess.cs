using com.fennozo.CRSData.Local.Models;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using System.Threading;
using Make = com.fennozo.CRSGlobals.Models.Make;
using Model = com.fennozo.CRSGlobals.Models.Model;
using BodyStyle = com.fennozo.CRSGlobals.Models.BodyStyle;

namespace com.fennozo.CRSData.Local;

/// <summary>
/// All functions used for fields description (general code informations)
/// </summary>
public interface ILocalCRSDataAccess
{
    /// <summary>
    /// required for the RefreshVehicles
    /// </summary>
    Task<List<SearchVehicle>> GetAllSearchVehiclesAsync(DBRegion region);

    /// <summary>
    /// Get CLFnn file content
    /// </summary>
    Dictionary<long, string> GetAttText(CRSLocale locale);

    /// <summary>
    /// Get available vehicle types
    /// </summary>
    Task<List<VehicleType>> GetAvailableVehicleTypesForRegion(DBRegion region, CancellationToken cancellationToken);

    /// <summary>
    /// Get possible body style informations according to a given make, model, modelInfo. extraModelInfo, bodystyle, vehicleType and region
    /// </summary>
    Task<List<Models.BodyStyleInfo>> GetBodyStyleInfos(Make make, Model model, Models.ModelInfo modelInfo, Models.ExtraModelInfo extraModelInfo, BodyStyle bodyStyle, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken);

    /// <summary>
    /// Get possible body styles according to a given make, model, modelInfo, extraModelInfo, vehicleType and region
    /// </summary>
    Task<List<Models.BodyStyle>> GetBodyStyles(Make make, Model model, Models.ModelInfo modelInfo, Models.ExtraModelInfo extraModelInfo, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken);

    /// <summary>
    /// Get current database version
    /// </summary>
    Task<string> GetCurrentDatabaseVersion();

    /// <summary>
    /// Get database region according to the given rec_id
    /// </summary>
    Task<DBRegion> GetDBRegion(uint rec_id);

    /// <summary>
    /// Get db vehicle type according to the given rec_id
    /// </summary>
    Task<VehicleType> GetDBVehicleType(uint rec_id);

    /// <summary>
    /// Get possible extra model infos according to the given make, model, modelInfo, vehicleType and region
    /// </summary>
    Task<List<Models.ExtraModelInfo>> GetExtraModelInfos(Make make, Model model, Models.ModelInfo modelInfo, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken);

    /// <summary>
    /// Get possible makes according to the given vehicle type and region
    /// </summary>
    Task<List<Models.Make>> GetMakes(VehicleType vt, DBRegion region, CancellationToken cancellationToken);

    /// <summary>
    /// Get possible modelInfos according to a given make, model, vehicleType and region
    /// </summary>
    Task<List<Models.ModelInfo>> GetModelInfos(bool worst_case, Make make, Model model, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken);

    /// <summary>
    /// Get possible modesl according to the given make, vehicleType and region
    /// </summary>
    Task<List<Models.Model>> GetModels(Make make, VehicleType vehicleType, DBRegion region, bool isWorstCase, CancellationToken cancellationToken);

    /// <summary>
    /// since fuel type depends on calc_type the translations are model specific
    /// </summary>
    Task<IReadOnlyList<FuelType>> GetModelSpecificTranslatedCrsFuelTypes(Model model, uint region_id, string vehicle_file_nr);

    /// <summary>
    /// Get possible model year groups according to the given make, model, modelInfo, extraModelInfo, bodystyle, bodystyleinfo, rooftopType, vehicleType and region
    /// </summary>
    Task<List<Models.ModelYears>> GetModelYears(bool show_uk_identifyer, Make make, Model model, Models.ModelInfo modelInfo, Models.ExtraModelInfo extraModelInfo, BodyStyle bodyStyle, Models.BodyStyleInfo bodyStyleInfo, Models.RooftopType rooftopType, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken);

    /// <summary>
    /// Get possible vehicles according to qr code
    /// </summary>
    Task<List<Models.Vehicle>> GetVehiclesFromQrCode(string qrCode);
    /// <summary>
    /// Returns the release version as plain text; callers compare or display it as a string, not as
    /// a parsed version.
    /// </summary>
    Task<string> GetReleaseVersionAsync();

    /// <summary>
    /// Get possible rooftops according to the given make, model, modelInfo, extraModelInfo, bodystyle, bodystyleinfo, vehicleType and region
    /// </summary>
    Task<List<Models.RooftopType>> GetRooftopTypes(Make make, Model model, Models.ModelInfo modelInfo, Models.ExtraModelInfo extraModelInfo, BodyStyle bodyStyle, Models.BodyStyleInfo bodyStyleInfo, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken);
    /// <summary>
    /// Get CLFnn file content
    /// </summary>
    Dictionary<long, string> GetStdText(CRSLocale locale);

    /// <summary>
    /// Returns vehicle information (make, model, model info, extra model info, body style, body style info, rooftop type) from specfic database record 
    /// </summary>
    Task<UpdateManagementVehicle> GetUpdateManagementVehicle(uint rec_id);

    /// <summary>
    /// Get possible vehicle according to a given fields
    /// </summary>
    Task<List<Models.Vehicle>> GetVehicle(Make make, Model model, Models.ModelInfo modelInfo, Models.ExtraModelInfo extraModelInfo, BodyStyle bodyStyle, Models.BodyStyleInfo bodyStyleInfo, Models.RooftopType rooftopType, ModelYear modelYear, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken);

    /// <summary>
    /// Get CRS file list
    /// </summary>
    Task<IReadOnlyList<VehicleGraphic>> GetVehicleFileList();

    /// <summary>
    /// Get a list of possible vehicle according to the given fields
    /// </summary>
    Task<List<Models.Vehicle>> GetVehiclesFromOemId(string oem_id, DBRegion? region);

    /// <summary>
    /// Get possible vehicle according to the give rec_id
    /// </summary>
    Task<Models.Vehicle?> GetVehicleFromRecId(uint recId);

    /// <summary>
    /// Get vehicle transfer history
    /// </summary>
    Task<List<VersionHistory>> GetVersionHistory();

    /// <summary>
    /// Initialise the MAUI database connection (for example on the app start)
    /// </summary>
    void Initialise(string dbPath, string languageAbbreviation = "", bool resetPool = false);

    /// <summary>
    /// Get a vehicle according to given rec id but with extra fields
    /// </summary>
    Task<VehicleWithGraphicData?> GetVehicleWithGraphicData(uint recId);
}
