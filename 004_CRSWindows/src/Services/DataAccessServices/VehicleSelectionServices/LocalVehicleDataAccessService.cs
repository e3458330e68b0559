/*
 * Answers vehicle-selection queries from a local database by calling ILocalCRSDataAccess and
 * turning its row models into the CRSGlobals model types the rest of the app uses. Initialise has
 * to run first: it opens the database at the device's path, loads preferences and reads
 * subscription info through an offline, XML-backed activation object. The cached subscription
 * narrows results in lite edition, in GetModels, GetAvailableVehicleTypesForRegion and both
 * vehicle mappers. Each selection step sends the choices made so far back down, converting them to
 * local types with the mapper extensions. Most lists come back sorted by name, ignoring case under
 * the invariant culture.
 */
using System.Collections.ObjectModel;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices.LocalMappers;
using com.fennozo.CRSData.Local;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices
{
    /// <summary>
    /// Implementation of <see cref="IDataAccessService"/> that uses local database.
    /// </summary>
    public class LocalVehicleDataAccessService : ILocalDataAccessService, IDataAccessService
    {
        private readonly ILocalCRSDataAccess _localCRSDataAccess;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        /// <summary>
        /// Stays null until Initialise succeeds. Every lite-edition check uses `?.InLiteEdition()
        /// ?? false`, so a null value acts like a full edition and nothing is restricted.
        /// </summary>
        private SubscriptionInfo? subscriptionInfo;
        /// <summary>
        /// Loaded in Initialise and used only to build the activation object there.
        /// </summary>
        private CRSPreferences _preferences;

        public LocalVehicleDataAccessService(
            ILocalCRSDataAccess localCRSDataAccess,
            IActivationHelperFunctions activationHelperFunctions,
            ICRSPreferenceService preferenceService,
            IDeviceHelperFunctions deviceHelperFunctions)
        {
            _localCRSDataAccess = localCRSDataAccess ?? throw new ArgumentNullException("localCRSDataAccess");
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException("activationHelperFunctions");
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(_deviceHelperFunctions));
        }

        /// <summary>
        /// Order matters here: the database must be open before any query method runs, and the
        /// preferences must be loaded before the activation object that reads them is built.
        /// </summary>
        async Task IDataAccessService.Initialise()
        {
            var localDatabasePath = _deviceHelperFunctions.GetDatabasePath();
            // Points the data layer at the database file the device helper reports; every later
            // query goes through this connection.
            _localCRSDataAccess.Initialise(localDatabasePath, "", false);

            _preferences = _preferenceService.Load();
            IActivation currentActivation = _activationHelperFunctions.InitialiseActivationObject(
                ActivationInformationStoreType.XML,
                Source.OFFLINE,
                _preferences
            );

            // A non-zero result is an error code. It is turned into a CRSException and thrown, so
            // subscriptionInfo keeps its earlier value (null on a first call) and lite-edition
            // limits are not applied.
            int loadResult = await currentActivation.LoadSubscriptionInfo();
            if (loadResult != 0)
            {
                throw CRSException.Create(loadResult);
            }

            subscriptionInfo = currentActivation.SubscriptionInfo;
        }

        /// <summary>
        /// Keeps only the make names. For example, the names "audi" and "BMW" come out as audi then
        /// BMW, whereas an ordinal sort would put the uppercase "BMW" first.
        /// </summary>
        async Task<List<Make>> IDataAccessService.GetMakes(VehicleType vt, DBRegion region, CancellationToken cancellationToken)
        {
            IReadOnlyList<CRSData.Local.Models.Make> makes = await _localCRSDataAccess.GetMakes(vt, region, cancellationToken);

            return makes.Select(make => new Make(make.Name)).OrderBy(make => make.MakeName, StringComparer.InvariantCultureIgnoreCase).ToList();
        }

        async Task<List<Model>> IDataAccessService.GetModels(Make make, bool isWorstCase, VehicleType vt, DBRegion region, CancellationToken cancellationToken)
        {
            // In lite edition the caller's isWorstCase is ignored and true is always sent to the
            // data layer. Outside lite edition, or before Initialise, the caller's value passes
            // through unchanged.
            if (subscriptionInfo?.InLiteEdition() ?? false)
            {
                isWorstCase = true;
            }

            IReadOnlyList<CRSData.Local.Models.Model> models = await _localCRSDataAccess.GetModels(make, vt, region, isWorstCase, cancellationToken);

            return models.Select(m => new Model(m.Name))
            .OrderBy(m => m.ModelName, StringComparer.InvariantCultureIgnoreCase).ToList();
        }

        /// <summary>
        /// Unlike the other list methods, this one does not sort, so model infos keep the order the
        /// data layer returns.
        /// </summary>
        async Task<List<ModelInfo>> IDataAccessService.GetModelInfos(bool isWorstCase,
            Make make, Model model,
            VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken)
        {
            IReadOnlyList<CRSData.Local.Models.ModelInfo> modelInfos = await _localCRSDataAccess.GetModelInfos(
                isWorstCase,
                make,
                model,
                vehicleType,
                region,
                cancellationToken);

            // Each element is mapped with the total row count, not its own index. Three rows are
            // each mapped with the value 3.
            return modelInfos.Select(modelInfo => modelInfo.ToCrsGlobalModelInfo(modelInfos.Count)).ToList();
        }

        async Task<List<ExtraModelInfo>> IDataAccessService.GetExtraModelInfos(
            Make make, Model model,
            ModelInfo modelInfo, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken)
        {
            // The caller's CRSGlobals ModelInfo is converted back to the local model type, because
            // the data layer filters on its own types.
            IReadOnlyList<CRSData.Local.Models.ExtraModelInfo> extraModelInfos = await _localCRSDataAccess.GetExtraModelInfos(
                make,
                model,
                modelInfo.ToCrsDataLocalModelInfo(),
                vehicleType,
                region,
                cancellationToken);

            // Sorting happens after mapping, so it orders by the mapped ExtraModelInfoName, again
            // passing the full count to each element.
            return extraModelInfos.Select(extraModelInfo => extraModelInfo.ToCrsGlobalExtraModelInfo(extraModelInfos.Count))
                .OrderBy(extraModelInfo => extraModelInfo.ExtraModelInfoName, StringComparer.InvariantCultureIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Narrows by every choice made so far (make, model, model info, extra model info) and
        /// keeps only body style names.
        /// </summary>
        async Task<List<BodyStyle>> IDataAccessService.GetBodyStyles(Make make, Model model,
            ModelInfo modelInfo, ExtraModelInfo extraModelInfo, VehicleType vt, DBRegion region, CancellationToken cancellationToken)
        {
            IReadOnlyList<CRSData.Local.Models.BodyStyle> bodyStyles = await _localCRSDataAccess.GetBodyStyles(
                make,
                model,
                modelInfo.ToCrsDataLocalModelInfo(),
                extraModelInfo.ToCrsDataLocalExtraModelInfo(),
                vt,
                region,
                cancellationToken);

            return bodyStyles.Select(bs => new BodyStyle(bs.Name))
                .OrderBy(bs => bs.BodyStyleName, StringComparer.InvariantCultureIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Adds the selected body style as a filter. The local model info and extra model info are
        /// rebuilt from the global ones, as in the earlier steps.
        /// </summary>
        async Task<List<BodyStyleInfo>> IDataAccessService.GetBodyStyleInfos(Make make,
            Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo,
            BodyStyle bodyStyle, VehicleType vt, DBRegion region, CancellationToken cancellationToken)
        {
            List<CRSData.Local.Models.BodyStyleInfo> bodyStyleInfos = await _localCRSDataAccess.GetBodyStyleInfos(
                make,
                model,
                modelInfo.ToCrsDataLocalModelInfo(),
                extraModelInfo.ToCrsDataLocalExtraModelInfo(),
                bodyStyle,
                vt,
                region,
                cancellationToken);

            // Every element is mapped with bodyStyleInfos.Count, and the results are then ordered
            // by name, ignoring case.
            return bodyStyleInfos.Select(bsi => bsi.ToCrsGlobalBodyStyleInfo(bodyStyleInfos.Count))
            .OrderBy(bsi => bsi.BodyStyleInfoName, StringComparer.InvariantCultureIgnoreCase).ToList();
        }

        /// <summary>
        /// Rooftop types depend on the whole selection path down to body style info. Of the filter
        /// values, make, model and body style are passed as they are, and the others are converted
        /// to local types.
        /// </summary>
        async Task<List<RooftopType>> IDataAccessService.GetRooftopTypes(Make make,
            Model model, ModelInfo modelInfo,
            ExtraModelInfo extraModelInfo, BodyStyle bodyStyle, BodyStyleInfo bodyStyleInfo,
            VehicleType vehicle_type, DBRegion region, CancellationToken cancellationToken)
        {
            var rooftopTypes = await _localCRSDataAccess.GetRooftopTypes(
                make,
                model,
                modelInfo.ToCrsDataLocalModelInfo(),
                extraModelInfo.ToCrsDataLocalExtraModelInfo(),
                bodyStyle,
                bodyStyleInfo.ToCrsDataLocalBodyStyleInfo(),
                vehicle_type,
                region,
                cancellationToken);

            // Same pattern as the other lists: each element is mapped with the list size, then
            // sorted by RooftopName.
            return
                rooftopTypes.Select(rt => rt.ToCrsGlobalRooftopType(rooftopTypes.Count))
                .OrderBy(rt => rt.RooftopName, StringComparer.InvariantCultureIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// The flag show_uk_identifyer goes straight to the data layer, and each row's UkIdentifier
        /// is copied into the ModelYear. The results are not sorted here, so year ranges keep the
        /// data layer's order.
        /// </summary>
        async Task<List<ModelYear>> IDataAccessService.GetModelYears(bool show_uk_identifyer,
            Make make, Model model,
            ModelInfo modelInfo, ExtraModelInfo extraModelInfo, BodyStyle bodyStyle,
            BodyStyleInfo bodyStyleInfo, RooftopType rooftopType,
            VehicleType vt, DBRegion region, CancellationToken cancellationToken)
        {
            var modelYears = await _localCRSDataAccess.GetModelYears(
                show_uk_identifyer,
                make,
                model,
                modelInfo.ToCrsDataLocalModelInfo(),
                extraModelInfo.ToCrsDataLocalExtraModelInfo(),
                bodyStyle,
                bodyStyleInfo.ToCrsDataLocalBodyStyleInfo(),
                rooftopType.ToCrsDataLocalRooftopType(),
                vt,
                region,
                cancellationToken);

            return modelYears.Select(modelYear => new ModelYear(
                modelYear.YearStart,
                modelYear.YearEnd,
                modelYear.MonthStart,
                modelYear.MonthEnd,
                modelYear.UkIdentifier))
                .ToList();
        }

        /// <summary>
        /// This is the final selection step and needs every choice, including the model year, to
        /// find one vehicle.
        /// </summary>
        async Task<Vehicle?> IDataAccessService.GetVehicle(
            Make make, Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo,
            BodyStyle bodyStyle, BodyStyleInfo bodyStyleInfo, RooftopType rooftopType,
            ModelYear modelYear, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken)
        {
            List<CRSData.Local.Models.Vehicle> vehicles = await _localCRSDataAccess.GetVehicle(
                    make,
                    model,
                    modelInfo.ToCrsDataLocalModelInfo(),
                    extraModelInfo.ToCrsDataLocalExtraModelInfo(),
                    bodyStyle,
                    bodyStyleInfo.ToCrsDataLocalBodyStyleInfo(),
                    rooftopType.ToCrsDataLocalRooftopType(),
                    modelYear,
                    vehicleType,
                    region,
                    cancellationToken);

            // A vehicle comes back only when exactly one row matches. Zero rows, several rows or a
            // null list all give null, so an incomplete selection cannot pick an arbitrary
            // vehicle.
            if (vehicles != null && vehicles.Count == 1)
            {
                return ToCRSGlobalsVehicle(vehicles[0]);
            }

            return null;
        }

        async Task<IReadOnlyList<SearchVehicle>> IDataAccessService.GetAllSearchVehiclesAsync(DBRegion region, CancellationToken cancellationToken)
        {
            var searchVehicles = await _localCRSDataAccess.GetAllSearchVehiclesAsync(region);
            foreach (var searchVehicle in searchVehicles)
            {
                // Changes the returned objects in place, storing an accent-free copy of each
                // description alongside the original, so callers can match text typed without
                // accents.
                searchVehicle.NormalizedItemDescription = searchVehicle.SearchItemDescription.RemoveAccents();
            }

            var vehicles = new List<SearchVehicle>();
            // OrderBy is a stable sort, so vehicles with the same make keep the order the data
            // layer gave them.
            vehicles.AddRange(searchVehicles.OrderBy(vehicle => vehicle.MakeName, StringComparer.InvariantCultureIgnoreCase));
            return vehicles.AsReadOnly();
        }

        async Task<IReadOnlyList<Vehicle>> IDataAccessService.GetVehiclesByOemId(
            string oemId,
            DBRegion? region,
            CancellationToken cancellationToken)
        {
            var vehicles = await _localCRSDataAccess.GetVehiclesFromOemId(
                oemId,
                region);
            var crsVehicles = new List<Vehicle>();
            // The method group resolves to the Vehicle mapper overload, because the elements are
            // the local Vehicle type.
            crsVehicles.AddRange(vehicles.Select(ToCRSGlobalsVehicle));
            return crsVehicles.AsReadOnly();
        }

        /// <summary>
        /// Builds each value from its name only. The model year gets an empty UK identifier,
        /// because the vehicle row supplies only start and end years and months.
        /// </summary>
        private Vehicle ToCRSGlobalsVehicle(CRSData.Local.Models.Vehicle vehicle)
        {
            return new Vehicle
            {
                VehicleMake = new Make(vehicle.MakeName),
                VehicleModel = new Model(vehicle.ModelName),
                VehicleModelInfo = new ModelInfo(vehicle.ModelInfoName),
                VehicleExtraModelInfo = new ExtraModelInfo(vehicle.ExtraModelInfoName),
                VehicleBodyStyle = new BodyStyle(vehicle.BodyStyleName),
                VehicleBodyStyleInfo = new BodyStyleInfo(vehicle.BodyStyleInfoName),
                VehicleRooftopType = new RooftopType(vehicle.RooftopTypeName),
                VehicleModelYear = new ModelYear(vehicle.YearStart, vehicle.YearEnd, vehicle.MonthStart, vehicle.MonthEnd, string.Empty),
                VehicleRegion = vehicle.Region,
                VehicleType = vehicle.VehicleType,
                ModelRecId = Convert.ToUInt32(vehicle.CrsId),
                IsAuthorizedForRescueSheet = !(this.subscriptionInfo?.InLiteEdition() ?? false) || vehicle.VehicleType == VehicleType.VEHICLE_TYPE_CAR
            };
        }

        /// <summary>
        /// Overload for rows that carry graphic data. It sets the same fields as the plain mapper,
        /// applies the same lite-edition rule, and also copies the graphic file details and the
        /// fuel type.
        /// </summary>
        private VehicleWithGraphic ToCRSGlobalsVehicle(CRSData.Local.Models.VehicleWithGraphicData vehicle)
        {
            return new VehicleWithGraphic
            {
                VehicleMake = new Make(vehicle.MakeName),
                VehicleModel = new Model(vehicle.ModelName),
                VehicleModelInfo = new ModelInfo(vehicle.ModelInfoName),
                VehicleExtraModelInfo = new ExtraModelInfo(vehicle.ExtraModelInfoName),
                VehicleBodyStyle = new BodyStyle(vehicle.BodyStyleName),
                VehicleBodyStyleInfo = new BodyStyleInfo(vehicle.BodyStyleInfoName),
                VehicleRooftopType = new RooftopType(vehicle.RooftopTypeName),
                VehicleModelYear = new ModelYear(vehicle.YearStart, vehicle.YearEnd, vehicle.MonthStart, vehicle.MonthEnd, string.Empty),
                VehicleRegion = vehicle.Region,
                VehicleType = vehicle.VehicleType,
                ModelRecId = Convert.ToUInt32(vehicle.CrsId),
                IsAuthorizedForRescueSheet = !(this.subscriptionInfo?.InLiteEdition() ?? false) || vehicle.VehicleType == VehicleType.VEHICLE_TYPE_CAR,
                VehicleGraphic = new VehicleGraphic
                {
                    VehicleGraphicVehicleFileNr = vehicle.VehicleGraphicFileNumber,
                    VehicleGraphicComponents = vehicle.VehicleGraphicComponents,
                    VehicleGraphicUpdPackage = vehicle.VehicleGraphicUpdPackage,
                    VehicleGraphicUpdVersion = vehicle.VehicleGraphicUpdVersion,
                    VehicleGraphicRelease = vehicle.VehicleGraphicGraphicRelease
                },
                FuelType = new FuelType(vehicle.FuelTypeType, vehicle.FuelType)
            };
        }

        /// <summary>
        /// Vehicles matching the QR code are mapped one by one, so an empty result gives an empty
        /// read-only list rather than null.
        /// </summary>
        async Task<IReadOnlyList<Vehicle>> IDataAccessService.GetVehiclesByQrCode(
            string qrCode,
            DBRegion? region,
            CancellationToken cancellationToken)
        {
            var vehicles = await _localCRSDataAccess.GetVehiclesFromQrCode(qrCode);
            var crsVehicles = new List<Vehicle>();
            crsVehicles.AddRange(vehicles.Select(ToCRSGlobalsVehicle));
            return crsVehicles.AsReadOnly();
        }

        /// <summary>
        /// Returns null when the data layer finds no row for the id; otherwise the row is mapped
        /// with the plain mapper.
        /// </summary>
        async Task<Vehicle?> IDataAccessService.GetVehicleByCrsId(
            uint recId,
            DBRegion? region,
            CancellationToken cancellationToken)
        {
            var vehicle = await _localCRSDataAccess.GetVehicleFromRecId(recId);
            if (vehicle != null)
            {
                return ToCRSGlobalsVehicle(vehicle);
            }

            return null;
        }

        async Task<IReadOnlyList<VehicleType>> IDataAccessService.GetAvailableVehicleTypesForRegion(
            DBRegion region,
            CancellationToken cancellationToken)
        {
            var vehicleTypes = await _localCRSDataAccess.GetAvailableVehicleTypesForRegion(region, cancellationToken);

            if (subscriptionInfo?.InLiteEdition() ?? false)
            {
                // RemoveAll changes the list the data layer returned. In lite edition, [CAR,
                // TRUCK, BUS] becomes [CAR], and a region with no cars gives an empty list.
                vehicleTypes.RemoveAll(vehicleType => vehicleType != VehicleType.VEHICLE_TYPE_CAR);
            }

            return vehicleTypes.AsReadOnly();
        }

        /// <summary>
        /// Passes straight to the data layer with no mapping.
        /// </summary>
        Task<string> IDataAccessService.GetCurrentDatabaseVersion()
        {
            return _localCRSDataAccess.GetCurrentDatabaseVersion();
        }

        /// <summary>
        /// Passes straight to the data layer.
        /// </summary>
        Task<List<VersionHistory>> ILocalDataAccessService.GetVersionHistory()
        {
            return _localCRSDataAccess.GetVersionHistory();
        }

        Task<IReadOnlyList<VehicleGraphic>> ILocalDataAccessService.GetVehicleFileList()
        {
            return _localCRSDataAccess.GetVehicleFileList();
        }

        /// <summary>
        /// Gives the data layer's text lookup for the locale, keyed by numeric text id. The
        /// dictionary is handed over as it is, so changes made by the caller affect that same
        /// object.
        /// </summary>
        Dictionary<long, string> ILocalDataAccessService.GetStdText(CRSLocale locale)
        {
            return _localCRSDataAccess.GetStdText(locale);
        }

        /// <summary>
        /// Same pass-through as GetStdText, for the other text table.
        /// </summary>
        Dictionary<long, string> ILocalDataAccessService.GetAttText(CRSLocale locale)
        {
            return _localCRSDataAccess.GetAttText(locale);
        }

        /// <summary>
        /// Runs one query per id in turn, each awaited before the next starts. The output follows
        /// the input order, a duplicate id gives a duplicate entry, and an empty list gives an
        /// empty collection.
        /// </summary>
        async Task<IReadOnlyList<UpdateManagementVehicle>> ILocalDataAccessService.GetUpdateManagementVehicles(List<uint> rec_ids)
        {
            var updateManagementVehicles = new List<UpdateManagementVehicle>();
            foreach (var rec_id in rec_ids)
            {
                var updateManagementVehicle = await _localCRSDataAccess.GetUpdateManagementVehicle(rec_id);
                updateManagementVehicles.Add(updateManagementVehicle);
            }

            // Wraps a copied array, so later changes to the working list cannot show through the
            // returned collection.
            return new ReadOnlyCollection<UpdateManagementVehicle>(updateManagementVehicles.ToArray());
        }

        /// <summary>
        /// Uses the graphic-data overload of the mapper, so the result carries graphic and fuel
        /// type details. It returns null when no row exists for the id.
        /// </summary>
        async Task<VehicleWithGraphic?> ILocalDataAccessService.GetVehicleWithGraphDataById(uint rec_id, CancellationToken cancellationToken)
        {
            var vehicleWithGraphData = await _localCRSDataAccess.GetVehicleWithGraphicData(rec_id);
            if (vehicleWithGraphData != null)
            {
                return ToCRSGlobalsVehicle(vehicleWithGraphData);
            }

            return null;
        }

        /// <summary>
        /// Passes straight to the data layer.
        /// </summary>
        Task<string> ILocalDataAccessService.GetReleaseVersionAsync()
        {
            return _localCRSDataAccess.GetReleaseVersionAsync();
        }

        /// <summary>
        /// Passes the model, numeric region id and vehicle file number straight to the data layer,
        /// with no lite-edition filtering.
        /// </summary>
        Task<IReadOnlyList<FuelType>> ILocalDataAccessService.GetModelSpecificTranslatedCrsFuelTypes(
            Model model, uint region_id, string vehicle_file_nr)
        {
            return _localCRSDataAccess.GetModelSpecificTranslatedCrsFuelTypes(model, region_id, vehicle_file_nr);
        }
    }
}
