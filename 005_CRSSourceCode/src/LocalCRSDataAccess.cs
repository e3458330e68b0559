/*
 * Reads a SQLite vehicle catalogue through sqlite-net, always opened read-only, and opens a fresh
 * connection on each call from the path and language suffix stored by Initialise, so Initialise
 * must run before any query. The narrowing queries form a cascade: makes, then models, model
 * infos, extra model infos, body styles, body style infos, rooftop types, year and month ranges,
 * and finally the matching vehicles. Each step filters on every choice made before it. Other
 * queries look vehicles up directly by record id, cross-link number or QR code, or read the
 * version, graphics, fuel-type and translated-text tables. Some methods catch and log errors,
 * return an empty or default result and may reset the shared connection pool; the rest let
 * exceptions reach the caller.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRSData.Local.Models;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using NLog;
using Make = com.fennozo.CRSData.Local.Models.Make;
using Model = com.fennozo.CRSData.Local.Models.Model;
using ModelInfo = com.fennozo.CRSData.Local.Models.ModelInfo;
using ExtraModelInfo = com.fennozo.CRSData.Local.Models.ExtraModelInfo;
using BodyStyleInfo = com.fennozo.CRSData.Local.Models.BodyStyleInfo;
using RooftopType = com.fennozo.CRSData.Local.Models.RooftopType;
using Vehicle = com.fennozo.CRSData.Local.Models.Vehicle;
using SQLite;

namespace com.fennozo.CRSData.Local
{
    /// <summary>
    /// Every query gives its output columns aliases that match the result type's property names,
    /// and sqlite-net fills objects by matching those names. If an alias or a property is renamed,
    /// that property is no longer filled and keeps its default value.
    /// </summary>
    public class LocalCRSDataAccess : ILocalCRSDataAccess
    {
        /// <summary>
        /// When true, each method that has a finally block calls the static
        /// SQLiteAsyncConnection.ResetPool after its query. That resets the pool shared by all
        /// async connections in the process, not just this instance's. Methods without try/finally
        /// never reset it.
        /// </summary>
        private bool _resetPool = false;
        /// <summary>
        /// Database file path used by every query; it stays empty until Initialise sets it.
        /// </summary>
        private string _dbPath;
        /// <summary>
        /// Column-name suffix written directly into the SQL text, for example style_{suffix} or
        /// info_{suffix}. It is not a bound parameter, so it must name an existing column or each
        /// query that uses it fails with an SQLite error. Defaults to enu.
        /// </summary>
        private string _lngAbbr;

        private ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Numeric error codes used by the catch blocks. They end the single-pass state loops and
        /// appear in log text, but they are never returned or thrown, so callers only see an empty
        /// or default result.
        /// </summary>
        private enum Errors
        {
            LOCALCRSDATAACCESS_GETVERSIONHISTORY_SQLITE_ERROR = 30001,
            LOCALCRSDATAACCESS_GETVERSIONHISTORY_GENERAL_ERROR = 30002,

            LOCALCRSDATAACCESS_COUNTVEHICLES_SQLITE_ERROR = 30003,
            LOCALCRSDATAACCESS_COUNTVEHICLES_GENERAL_ERROR = 30004,

            LOCALCRSDATAACCESS_GETDBREGION_SQLITE_ERROR = 30005,
            LOCALCRSDATAACCESS_GETDBREGION_GENERAL_ERROR = 30006,

            LOCALCRSDATAACCESS_CHECKRECID_SQLITE_ERROR = 30007,
            LOCALCRSDATAACCESS_CHECKRECID_GENERAL_ERROR = 30008,

            LOCALCRSDATAACCESS_GETRECIDSFROMOEMID_SQLITE_ERROR = 30009,
            LOCALCRSDATAACCESS_GETRECIDSFROMOEMID_INVALIDOPERATION_ERROR = 30010,
            LOCALCRSDATAACCESS_GETRECIDSFROMOEMID_GENERAL_ERROR = 30011,

            LOCALCRSDATAACCESS_GETCURRENTDATABASEVERSION_SQLITE_ERROR = 30012,
            LOCALCRSDATAACCESS_GETCURRENTDATABASEVERSION_GENERAL_ERROR = 30013,

            LOCALCRSDATAACCESS_GETMAKES_GENERAL_ERROR = 30014,
            LOCALCRSDATAACCESS_GETMAKES_SQLITE_ERROR = 30015,

            LOCALCRSDATAACCESS_GETMODELS_SQLITE_ERROR = 30016,
            LOCALCRSDATAACCESS_GETMODELS_GENERAL_ERROR = 30017,

            LOCALCRSDATAACCESS_GETMODELINFOS_SQLITE_ERROR = 30018,
            LOCALCRSDATAACCESS_GETMODELINFOS_GENERAL_ERROR = 30019,

            LOCALCRSDATAACCESS_GETEXTRAMODELINFOS_SQLITE_ERROR = 30020,
            LOCALCRSDATAACCESS_GETEXTRAMODELINFOS_GENERAL_ERROR = 30021,

            LOCALCRSDATAACCESS_GETBODYSTYLES_SQLITE_ERROR = 30022,
            LOCALCRSDATAACCESS_GETBODYSTYLES_GENERAL_ERROR = 30023,

            LOCALCRSDATAACCESS_GETBODYSTYLEINFOS_SQLITE_ERROR = 30024,
            LOCALCRSDATAACCESS_GETMODELYEARS_SQLITE_ERROR = 30025,
            LOCALCRSDATAACCESS_GETVEHICLEGRAPHICS_SQLITE_ERROR = 30026,
            LOCALCRSDATAACCESS_GETVEHICLEFILELIST_SQLITE_ERROR = 30027,
            [Obsolete]
            LOCALCRSDATAACCESS_GETVEHICLEFILELISTNONASYNC_SQLITE_ERROR = 30028,
            LOCALCRSDATAACCESS_GETCRSVEHICLEINFO_SQLITE_ERROR = 30029,

            LOCALCRSDATAACCESS_GETBODYSTYLEINFOS_GENERAL_ERROR = 30030,
            LOCALCRSDATAACCESS_GETMODELYEARS_GENERAL_ERROR = 30031,
            LOCALCRSDATAACCESS_GETVEHICLEGRAPHICS_GENERAL_ERROR = 30032,
            LOCALCRSDATAACCESS_GETVEHICLEFILELIST_GENERAL_ERROR = 30033,
            [Obsolete]
            LOCALCRSDATAACCESS_GETVEHICLEFILELISTNONASYNC_GENERAL_ERROR = 30034,
            LOCALCRSDATAACCESS_GETCRSVEHICLEINFO_INVALID_RESULT_QTY = 30035,
            LOCALCRSDATAACCESS_GETCRSVEHICLEINFO_GENERAL_ERROR = 30036,
            LOCALCRSDATAACCESS_GETRELEASEVERSIONASYNC_GENERAL_ERROR = 30037,
            LOCALCRSDATAACCESS_GETRELEASEVERSIONASYNC_SQLITE_ERROR = 30038,

            LOCALCRSDATAACCESS_GETMODELSPECCRSFUELTYPES_SQLITE_ERROR = 30039,
            LOCALCRSDATAACCESS_GETMODELSPECCRSFUELTYPES_GENERAL_ERROR = 30040,

            LOCALCRSDATAACCESS_GETRECIDSFROMQRCODE_SQLITE_ERROR = 30041,
            LOCALCRSDATAACCESS_GETRECIDSFROMQRCODE_INVALIDOPERATION_ERROR = 30042,
            LOCALCRSDATAACCESS_GETRECIDSFROMQRCODE_GENERAL_ERROR = 30043,

            LOCALCRSDATAACCESS_GETROOFTOPTYPES_SQLITE_ERROR = 30044,
            LOCALCRSDATAACCESS_GETROOFTOPTYPES_GENERAL_ERROR = 30045,

            LOCALCRSDATAACCESS_HASDBTABLEROOFINFOTYPE_ERROR = 30046,

            LOCALCRSDATAACCESS_COUNTALLVEHICLES_SQLITE_ERROR = 30047,
            LOCALCRSDATAACCESS_COUNTALLVEHICLES_GENERAL_ERROR = 30048,

            LOCALCRSDATAACCESS_GETALLSEARCHITEMS_SQLITE_ERROR = 30049,
            LOCALCRSDATAACCESS_GETALLSEARCHITEMS_GENERAL_ERROR = 30050,

            LOCALCRSDATAACCESS_GETATTTEXT_SQLITE_ERROR = 30051,
            LOCALCRSDATAACCESS_GETATTTEXT_GENERAL_ERROR = 30052,

            LOCALCRSDATAACCESS_GETSTDTEXT_SQLITE_ERROR = 30053,
            LOCALCRSDATAACCESS_GETSTDTEXT_GENERAL_ERROR = 30054,

            LOCALCRSDATAACCESS_GETMODELSPECTRANSCRSFUELTYPES_SQLITE_ERROR = 30055,
            LOCALCRSDATAACCESS_GETMODELSPECTRANSCRSFUELTYPES_GENERAL_ERROR = 30056,

            LOCALCRSDATAACCESS_GETDBVEHICLETYPE_SQLITE_ERROR = 30057,
            LOCALCRSDATAACCESS_GETDBVEHICLETYPE_GENERAL_ERROR = 30058,

            LOCALCRSDATAACCESS_HASDBTABLECRSVEHICLESELECTION_ERROR = 30059,
        }

        private static readonly bool _isUsingCrsSelectionView = false;

        /// <summary>
        /// Leaves the path empty and the suffix at enu; Initialise must supply a path before any
        /// query runs.
        /// </summary>
        public LocalCRSDataAccess()
        {
            _dbPath = string.Empty;
            _lngAbbr = "ENU".ToLower();
        }

        /// <summary>
        /// Can be called again to point the instance at another database. Each query opens its own
        /// connection from these fields, so later calls pick up the new path and suffix.
        /// </summary>
        public void Initialise(string dbPath, string languageAbbreviation = "", bool resetPool = false)
        {
            _dbPath = dbPath;
            _resetPool = resetPool;

            // A null, blank or whitespace abbreviation falls back to enu. Any other value is
            // stored exactly as given, with no lower-casing and no check that a matching column
            // exists.
            _lngAbbr = string.IsNullOrWhiteSpace(languageAbbreviation) ? "ENU".ToLower() : languageAbbreviation;
        }

        /// <summary>
        /// Returns every version_history row in ascending id order. There is no catch here, so
        /// SQLite errors reach the caller.
        /// </summary>
        async public Task<List<VersionHistory>> GetVersionHistory()
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            return await asyncDB.QueryAsync<VersionHistory>(@"SELECT *
FROM version_history
ORDER BY id");

        }

        /// <summary>
        /// Reads region_id for one record id. On any failure retVal keeps default(DBRegion).
        /// </summary>
        async public Task<DBRegion> GetDBRegion(uint rec_id)
        {
            var retVal = default(DBRegion);
            int error = 0;

            // Single-state loop: the body runs once for STATE 1, and a non-zero error would stop
            // any further state.
            for (int STATE = 1, NUM_STATES = 1; STATE <= NUM_STATES && error == 0; STATE++)
            {
                switch (STATE)
                {
                    case 1:
                        try
                        {
                            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

                            var regionId = await asyncDB.QueryAsync<vehicles>(@"SELECT region_id
FROM vehicles
WHERE rec_id = ?;", rec_id);

                            // When no vehicle has this rec_id, FirstOrDefault gives the numeric
                            // default of region_id, which casts to the zero DBRegion value. An
                            // unknown id and a caught failure therefore both return zero, and
                            // callers cannot tell either from a real region stored as zero.
                            retVal = (DBRegion)regionId.Select(v => v.region_id).FirstOrDefault();
                        }
                        catch (SQLiteException ex)
                        {
                            LogException(ex);
                            error = (int)Errors.LOCALCRSDATAACCESS_GETDBREGION_SQLITE_ERROR;

                            _logger.Error(ex, $"GetDBRegion SQLiteException, error: {error}");
                        }
                        catch (Exception ex)
                        {
                            LogException(ex);
                            error = (int)Errors.LOCALCRSDATAACCESS_GETDBREGION_GENERAL_ERROR;

                            _logger.Error(ex, $"GetDBRegion General Exception, error: {error}");
                        }
                        finally
                        {
                            // Runs after both success and failure; see _resetPool for how far the
                            // reset reaches.
                            if (_resetPool)
                            {
                                SQLiteAsyncConnection.ResetPool();
                            }
                        }
                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same single-pass pattern as GetDBRegion but reads vehicle_type. An unknown rec_id or any
        /// caught exception yields the zero VehicleType value.
        /// </summary>
        async public Task<VehicleType> GetDBVehicleType(uint rec_id)
        {
            var retVal = default(VehicleType);
            int error = 0;

            for (int STATE = 1, NUM_STATES = 1; STATE <= NUM_STATES && error == 0; STATE++)
            {
                switch (STATE)
                {
                    case 1:
                        try
                        {
                            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

                            var vehicleType = await asyncDB.QueryAsync<vehicles>(@"SELECT vehicle_type
FROM vehicles
WHERE rec_id = ?", rec_id);

                            retVal = (VehicleType)vehicleType.Select(v => v.vehicle_type).FirstOrDefault();
                        }
                        catch (SQLiteException ex)
                        {
                            LogException(ex);
                            error = (int)Errors.LOCALCRSDATAACCESS_GETDBVEHICLETYPE_SQLITE_ERROR;

                            _logger.Error(ex, $"GetDBRegion SQLiteException, error: {error}");
                        }
                        catch (Exception ex)
                        {
                            LogException(ex);
                            error = (int)Errors.LOCALCRSDATAACCESS_GETDBVEHICLETYPE_GENERAL_ERROR;

                            _logger.Error(ex, $"GetDBRegion General Exception, error: {error}");
                        }
                        finally
                        {
                            if (_resetPool)
                            {
                                SQLiteAsyncConnection.ResetPool();
                            }
                        }
                        break;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Gathers the localised vehicle type, body style info and rooftop text for one record in a
        /// single row. The rooftop join is LEFT, so a vehicle without a roof_info_types match still
        /// returns, with RooftopType null. Every other join is inner, so a missing row in any of
        /// them makes the result null. Caught errors also return null.
        /// </summary>
        async public Task<UpdateManagementVehicle> GetUpdateManagementVehicle(uint rec_id)
        {
            UpdateManagementVehicle extraModelInfoAndBodyStyleInfo = null;

            try
            {
                var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

                // Made specifically for update management.
                var sql = @$"SELECT 
    v.id,
    v.rec_id as RecId,
    v.region_id as Region, 
    vt.id as VehicleTypeId,
    vt.type_{_lngAbbr} as VehicleTypeInfo,
    bsi.info AS BodystyleInfoId,
    sit.info_{_lngAbbr} AS BodystyleInfo,
    emi.info As ExtraModelInfoId,
    emi.info AS ExtraModelInfo, 
    v.roof_info_type_id AS RooftopTypeId,
    roof_info_type.info_{_lngAbbr} AS RooftopType
FROM vehicles v
LEFT JOIN roof_info_types AS roof_info_type on v.roof_info_type_id = roof_info_type.id
JOIN makes ma ON v.make_id = ma.id
JOIN model_info mi ON v.model_info_id = mi.id
JOIN extra_model_info emi ON v.extra_model_info_id = emi.id
JOIN body_style bs ON v.body_style_id = bs.id
JOIN body_styles bss ON bs.body_style_id = bss.id
JOIN body_style_info bsi ON v.body_style_info_id = bsi.id
JOIN style_info_types sit on bsi.info = sit.info
JOIN vehicle_types vt on v.vehicle_type = vt.id
WHERE v.rec_id = ?;";

                // FindWithQueryAsync takes only the first row, or null when none match. Because of
                // ConfigureAwait(false), the rest of the method, including the pool reset, may
                // continue on a thread-pool thread.
                extraModelInfoAndBodyStyleInfo = await asyncDB.FindWithQueryAsync<UpdateManagementVehicle>(sql, rec_id).ConfigureAwait(false);

            }
            catch (SQLiteException ex)
            {
                LogException(ex);
                int error = (int)Errors.LOCALCRSDATAACCESS_GETDBREGION_SQLITE_ERROR;

                _logger.Error(ex, $"GetDBRegion SQLiteException, error: {error}");
            }
            catch (Exception ex)
            {
                LogException(ex);
                int error = (int)Errors.LOCALCRSDATAACCESS_GETDBREGION_GENERAL_ERROR;

                _logger.Error(ex, $"GetDBRegion General Exception, error: {error}");
            }
            finally
            {
                if (_resetPool)
                {
                    SQLiteAsyncConnection.ResetPool();
                }
            }

            return extraModelInfoAndBodyStyleInfo;
        }

        /// <summary>
        /// Finds vehicles through cross_link by matching its dat_nr against oem_id, optionally
        /// narrowed to one region. Every descriptive join is inner, so a vehicle lacking, for
        /// example, a fuel_types or roof_info_types row is left out rather than returned with
        /// blanks.
        /// </summary>
        public async Task<List<Vehicle>> GetVehiclesFromOemId(string oem_id,
            DBRegion? region)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            // The argument array and the optional SQL clause both depend on region.HasValue, which
            // keeps placeholders and arguments equal in number. With a region there are two
            // placeholders and two arguments; without one there is one of each.
            object[] queryArgs = region.HasValue
                ? [oem_id, region.Value]
                : [oem_id];

            // The displayMake join is LEFT and none of its columns are selected or filtered here,
            // so it never removes a vehicle from the result.
            return await asyncDB.QueryAsync<Vehicle>(@$" SELECT 
   make.make AS MakeName,
   model.model AS ModelName,
   modelInfo.info AS ModelInfoName,
   extraModelInfo.info AS ExtraModelInfoName,
   bodyStyles.style_{_lngAbbr} AS BodyStyleName,
   styleInfoTypes.info_{_lngAbbr} AS BodyStyleInfoName,
   rooftopType.info_{_lngAbbr} as RooftopTypeName,
   yearStart.year AS YearStart,
   yearEnd.year AS YearEnd,
   vehicle.month_start_id AS MonthStart,
   vehicle.month_end_id AS MonthEnd,
   fuelType.type_{_lngAbbr} as FuelType,
   vehicle.region_id as Region,
   vehicle.vehicle_type as VehicleType,
   vehicle.rec_id as CrsId
 FROM
   vehicles vehicle
   INNER JOIN makes make ON make.id = vehicle.make_id
   INNER JOIN models model ON model.id = vehicle.model_id
   INNER JOIN model_info modelInfo ON modelInfo.id = vehicle.model_info_id
   INNER JOIN extra_model_info extraModelInfo ON extraModelInfo.id = vehicle.extra_model_info_id
   INNER JOIN body_style bodyStyle ON bodyStyle.id = vehicle.body_style_id
   INNER JOIN body_styles bodyStyles ON bodyStyle.body_style_id = bodyStyles.id
   INNER JOIN body_style_info bodyStyleInfo ON bodyStyleInfo.id = vehicle.body_style_info_id
   INNER JOIN style_info_types AS styleInfoTypes ON bodyStyleInfo.info = styleInfoTypes.info
   INNER JOIN roof_info_types AS rooftopType ON vehicle.roof_info_type_id = rooftopType.id
   INNER JOIN years yearStart ON yearStart.id = vehicle.year_start_id
   INNER JOIN years yearEnd ON yearEnd.id = vehicle.year_end_id
   INNER JOIN months monthStart ON monthStart.id = vehicle.month_start_id
   INNER JOIN months monthEnd ON monthEnd.id = vehicle.month_end_id
   INNER JOIN fuel_types fuelType ON fuelType.id = vehicle.fuel_type_id
   INNER JOIN cross_link crossLink ON crossLink.rec_id = vehicle.rec_id
   LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
 WHERE
   crossLink.dat_nr = ?
   {(region.HasValue ? "AND vehicle.region_id = ?" : "")}", queryArgs);
        }

        /// <summary>
        /// Same result shape as GetVehiclesFromOemId, but reached through qr_codes. A code linked
        /// to several records returns one Vehicle per link, and an unknown code returns an empty
        /// list.
        /// </summary>
        public async Task<List<Vehicle>> GetVehiclesFromQrCode(string qrCode)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly);

            string sql = $@" SELECT 
   make.make AS MakeName,
   model.model AS ModelName,
   modelInfo.info AS ModelInfoName,
   extraModelInfo.info AS ExtraModelInfoName,
   bodyStyles.style_{_lngAbbr} AS BodyStyleName,
   styleInfoTypes.info_{_lngAbbr} AS BodyStyleInfoName,
   rooftopType.info_{_lngAbbr} as RooftopTypeName,
   yearStart.year AS YearStart,
   yearEnd.year AS YearEnd,
   vehicle.month_start_id AS MonthStart,
   vehicle.month_end_id AS MonthEnd,
   fuelType.type_{_lngAbbr} as FuelType,
   vehicle.region_id as Region,
   vehicle.vehicle_type as VehicleType,
   vehicle.rec_id as CrsId
 FROM
   vehicles vehicle
   INNER JOIN makes make ON make.id = vehicle.make_id
   INNER JOIN models model ON model.id = vehicle.model_id
   INNER JOIN model_info modelInfo ON modelInfo.id = vehicle.model_info_id
   INNER JOIN extra_model_info extraModelInfo ON extraModelInfo.id = vehicle.extra_model_info_id
   INNER JOIN body_style bodyStyle ON bodyStyle.id = vehicle.body_style_id
   INNER JOIN body_styles bodyStyles ON bodyStyle.body_style_id = bodyStyles.id
   INNER JOIN body_style_info bodyStyleInfo ON bodyStyleInfo.id = vehicle.body_style_info_id
   INNER JOIN style_info_types AS styleInfoTypes ON bodyStyleInfo.info = styleInfoTypes.info
   INNER JOIN roof_info_types AS rooftopType ON vehicle.roof_info_type_id = rooftopType.id
   INNER JOIN years yearStart ON yearStart.id = vehicle.year_start_id
   INNER JOIN years yearEnd ON yearEnd.id = vehicle.year_end_id
   INNER JOIN months monthStart ON monthStart.id = vehicle.month_start_id
   INNER JOIN months monthEnd ON monthEnd.id = vehicle.month_end_id
   INNER JOIN fuel_types fuelType ON fuelType.id = vehicle.fuel_type_id
   INNER JOIN qr_codes qrCode ON qrCode.rec_id = vehicle.rec_id
   LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
 WHERE
   qrCode.qr_code = ?";

            // Resumes on the captured context, unlike GetUpdateManagementVehicle. Exceptions are
            // not caught here.
            return await asyncDB.QueryAsync<Vehicle>(sql, qrCode).ConfigureAwait(continueOnCapturedContext: true);
        }

        /// <summary>
        /// Looks up one vehicle by rec_id with the same columns and inner joins as the other
        /// Vehicle queries. Returns null when the id is unknown or any joined row is missing.
        /// </summary>
        public async Task<Vehicle> GetVehicleFromRecId(uint recId)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly);

            string sql = $@" SELECT 
   make.make AS MakeName,
   model.model AS ModelName,
   modelInfo.info AS ModelInfoName,
   extraModelInfo.info AS ExtraModelInfoName,
   bodyStyles.style_{_lngAbbr} AS BodyStyleName,
   styleInfoTypes.info_{_lngAbbr} AS BodyStyleInfoName,
   rooftopType.info_{_lngAbbr} as RooftopTypeName,
   yearStart.year AS YearStart,
   yearEnd.year AS YearEnd,
   vehicle.month_start_id AS MonthStart,
   vehicle.month_end_id AS MonthEnd,
   fuelType.type_{_lngAbbr} as FuelType,
   vehicle.region_id as Region,
   vehicle.vehicle_type as VehicleType,
   vehicle.rec_id as CrsId
 FROM
   vehicles vehicle
   INNER JOIN makes make ON make.id = vehicle.make_id
   INNER JOIN models model ON model.id = vehicle.model_id
   INNER JOIN model_info modelInfo ON modelInfo.id = vehicle.model_info_id
   INNER JOIN extra_model_info extraModelInfo ON extraModelInfo.id = vehicle.extra_model_info_id
   INNER JOIN body_style bodyStyle ON bodyStyle.id = vehicle.body_style_id
   INNER JOIN body_styles bodyStyles ON bodyStyle.body_style_id = bodyStyles.id
   INNER JOIN body_style_info bodyStyleInfo ON bodyStyleInfo.id = vehicle.body_style_info_id
   INNER JOIN style_info_types AS styleInfoTypes ON bodyStyleInfo.info = styleInfoTypes.info
   INNER JOIN roof_info_types AS rooftopType ON vehicle.roof_info_type_id = rooftopType.id
   INNER JOIN years yearStart ON yearStart.id = vehicle.year_start_id
   INNER JOIN years yearEnd ON yearEnd.id = vehicle.year_end_id
   INNER JOIN months monthStart ON monthStart.id = vehicle.month_start_id
   INNER JOIN months monthEnd ON monthEnd.id = vehicle.month_end_id
   INNER JOIN fuel_types fuelType ON fuelType.id = vehicle.fuel_type_id
   LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
 WHERE
   vehicle.rec_id = ?";

            return await asyncDB.FindWithQueryAsync<Vehicle>(sql, recId).ConfigureAwait(continueOnCapturedContext: true);
        }

        /// <summary>
        /// Reads the label of the version_history row with the highest id. Only SQLiteException is
        /// swallowed, returning an empty string. Other exceptions propagate, and this method never
        /// resets the pool.
        /// </summary>
        public async Task<string> GetCurrentDatabaseVersion()
        {
            try
            {
                var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

                var databaseVersion = await asyncDB.ExecuteScalarAsync<string>(@"SELECT label
FROM version_history
ORDER BY id DESC 
LIMIT 1");

                return databaseVersion;
            }
            catch (SQLiteException)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Lists each distinct make, model and vehicle type in a region for search. The make shown
        /// is the display make when display_make_id is set, and the real make otherwise.
        /// </summary>
        async public Task<List<SearchVehicle>> GetAllSearchVehiclesAsync(DBRegion region)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            // Make join example: with make_id 5 and display_make_id 0, the first condition matches
            // makes row 5. With display_make_id 9, the first condition fails and the second
            // matches row 9, so the display make replaces the real one. If neither matches, the
            // LEFT join leaves MakeName null. DISTINCT then merges vehicles that share all three
            // output values.
            var vehicles = await asyncDB.QueryAsync<SearchVehicle>(
@"SELECT DISTINCT
  makes.make AS MakeName,
  models.model AS ModelName,
  vehicles.vehicle_type AS VehicleType
FROM
  vehicles
  LEFT JOIN makes ON (
    makes.id = vehicles.make_id
    AND vehicles.display_make_id = 0
  )
  OR makes.id = vehicles.display_make_id
  JOIN models ON models.id = vehicles.model_id
WHERE
  vehicles.region_id = ?
ORDER BY
  MakeName,
  ModelName,
  VehicleType", region);

            return vehicles;
        }

        /// <summary>
        /// First step of the cascade. It uses the same make rule as GetAllSearchVehiclesAsync, but
        /// through an inner join, so a vehicle with no matching make row contributes nothing.
        /// Returns distinct names for one vehicle type and region, in ascending order.
        /// </summary>
        async public Task<List<Make>> GetMakes(VehicleType vt, DBRegion region, CancellationToken cancellationToken)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            var makes = await asyncDB.QueryAsync<Make>(@"SELECT DISTINCT
  make.make AS Name
FROM
  makes make
  INNER JOIN vehicles vehicle ON (
    make.id = vehicle.make_id
    AND vehicle.display_make_id = 0
  )
  OR make.id = vehicle.display_make_id
WHERE
  vehicle.vehicle_type = ?
  AND vehicle.region_id = ?
ORDER BY
  make ASC", vt, region);

            return makes;
        }

        /// <summary>
        /// Second step: distinct model names for a make. The make name is bound twice so that it
        /// can match either a vehicle's real make or its display make.
        /// </summary>
        async public Task<List<Model>> GetModels(CRSGlobals.Models.Make make, VehicleType vehicleType, DBRegion region, bool isWorstCase, CancellationToken cancellationToken)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            // In the isWorstCase clause the ? sits inside quotes, so SQLite reads it as the
            // one-character text ? rather than a placeholder. It binds nothing, and the four
            // arguments still line up with the four real placeholders. LOWER in ORDER BY keeps
            // differences in letter case from splitting the alphabetical order.
            var models = await asyncDB.QueryAsync<Model>(@"SELECT DISTINCT
  model.model AS Name
FROM
  models model
  INNER JOIN vehicles vehicle ON model.id = vehicle.model_id
  INNER JOIN makes make ON make.id = vehicle.make_id
  LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
  INNER JOIN model_info modelInfo on modelInfo.id = vehicle.model_info_id
WHERE
  (
    (make.make = ?)
    OR displayMake.make = ?
  )
  AND vehicle.vehicle_type = ?
  AND vehicle.region_id = ?
" + (isWorstCase ? "AND modelInfo.info = '?'" : string.Empty) + @"
ORDER BY
  LOWER(model.model) ASC", make.MakeName, make.MakeName, vehicleType, region);
            return models;
        }

        /// <summary>
        /// Third step: distinct model info names for a make and model. With worst_case set, only
        /// rows whose info is the literal text ? are returned.
        /// </summary>
        async public Task<List<ModelInfo>> GetModelInfos(bool worst_case, CRSGlobals.Models.Make make, CRSGlobals.Models.Model model, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            // The quoted ? in the optional clause is text, so adding it before the region test
            // does not shift the arguments: make, make, model, vehicle type and region still fill
            // the five real placeholders in order. In ORDER BY a ? entry becomes the integer 1,
            // and SQLite sorts numbers before text, so ? is listed first and the rest follow
            // alphabetically.
            var modelInfos = await asyncDB.QueryAsync<ModelInfo>(@"SELECT DISTINCT
  modelInfo.info AS Name
FROM
  model_info modelInfo
  INNER JOIN vehicles vehicle ON modelInfo.id = vehicle.model_info_id
  INNER JOIN makes make ON make.id = vehicle.make_id
  INNER JOIN models model ON model.id = vehicle.model_id
  LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
WHERE
  (
    (make.make = ?)
    OR displayMake.make = ?
  )
  AND model.model = ?
  AND vehicle.vehicle_type = ?
  " + (worst_case ? "AND modelInfo.info = '?'" : string.Empty) + @"
  AND vehicle.region_id = ?
ORDER BY
  CASE
    WHEN info = '?' THEN 1
    ELSE info
  END", make.MakeName, make.MakeName, model.ModelName, vehicleType, region);

            return modelInfos;
        }

        /// <summary>
        /// Fourth step: distinct extra model info names. The arguments follow the placeholder order
        /// of this WHERE clause, which starts with region, unlike GetModels. Moving a condition
        /// therefore means moving its argument too.
        /// </summary>
        async public Task<List<com.fennozo.CRSData.Local.Models.ExtraModelInfo>> GetExtraModelInfos(CRSGlobals.Models.Make make, CRSGlobals.Models.Model model, ModelInfo modelInfo, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            var extraModelInfos = await asyncDB.QueryAsync<ExtraModelInfo>(@"SELECT DISTINCT
  extraModelInfo.info AS Name
FROM
  vehicles vehicle
  INNER JOIN makes make ON make.id = vehicle.make_id
  INNER JOIN models model ON model.id = vehicle.model_id
  INNER JOIN model_info modelInfo ON modelInfo.id = vehicle.model_info_id
  INNER JOIN extra_model_info extraModelInfo ON extraModelInfo.id = vehicle.extra_model_info_id
  LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
WHERE
  vehicle.region_id = ?
  AND vehicle.vehicle_type = ?
  AND (
    (make.make = ?)
    OR displayMake.make = ?
  )
  AND model.model = ?
  AND modelInfo.info = ?
ORDER BY
  extraModelInfo.info ASC", region, vehicleType, make.MakeName, make.MakeName, model.ModelName, modelInfo.Name);

            return extraModelInfos;
        }

        /// <summary>
        /// Fifth step: distinct localised body style names for the selection so far.
        /// </summary>
        async public Task<List<com.fennozo.CRSData.Local.Models.BodyStyle>> GetBodyStyles(CRSGlobals.Models.Make make, CRSGlobals.Models.Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, openFlags: SQLiteOpenFlags.ReadOnly, storeDateTimeAsTicks: true);

            // The name comes from the language column, for example style_enu with the default
            // suffix, and SELECT and ORDER BY use the same column. The seven arguments fill the
            // seven placeholders by position.
            var bodyStyles = await asyncDB.QueryAsync<com.fennozo.CRSData.Local.Models.BodyStyle>(@$"SELECT DISTINCT
  bodyStyles.style_{_lngAbbr} AS Name
FROM
  vehicles vehicle
  INNER JOIN makes make ON make.id = vehicle.make_id
  INNER JOIN models model ON model.id = vehicle.model_id
  INNER JOIN model_info modelInfo ON modelInfo.id = vehicle.model_info_id
  INNER JOIN extra_model_info extraModelInfo ON extraModelInfo.id = vehicle.extra_model_info_id
  INNER JOIN body_style bodyStyle ON bodyStyle.id = vehicle.body_style_id
  INNER JOIN body_styles bodyStyles ON bodyStyle.body_style_id = bodyStyles.id
  LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
WHERE
  vehicle.region_id = ?
  AND vehicle.vehicle_type = ?
  AND (
    (make.make = ?)
    OR displayMake.make = ?
  )
  AND model.model = ?
  AND modelInfo.info = ?
  AND extraModelInfo.info = ?
ORDER BY
  style_{_lngAbbr} ASC;",
  region,
  vehicleType,
  make.MakeName,
  make.MakeName,
  model.ModelName,
  modelInfo.Name,
  extraModelInfo.Name);

            return bodyStyles;
        }

        /// <summary>
        /// Sixth step: distinct localised body style info names. The body style is also matched on
        /// its localised name, so the BodyStyleName passed in must use the same suffix that
        /// GetBodyStyles used.
        /// </summary>
        async public Task<List<com.fennozo.CRSData.Local.Models.BodyStyleInfo>> GetBodyStyleInfos(CRSGlobals.Models.Make make, CRSGlobals.Models.Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo, CRSGlobals.Models.BodyStyle bodyStyle, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            var bodyStyleInfos = await asyncDB.QueryAsync<com.fennozo.CRSData.Local.Models.BodyStyleInfo>(@$"SELECT DISTINCT
  styleInfoTypes.info_{_lngAbbr} AS Name
FROM
  vehicles vehicle
  INNER JOIN makes make ON make.id = vehicle.make_id
  INNER JOIN models model ON model.id = vehicle.model_id
  INNER JOIN model_info modelInfo ON modelInfo.id = vehicle.model_info_id
  INNER JOIN extra_model_info extraModelInfo ON extraModelInfo.id = vehicle.extra_model_info_id
  INNER JOIN body_style bodyStyle ON bodyStyle.id = vehicle.body_style_id
  INNER JOIN body_styles bodyStyles ON bodyStyle.body_style_id = bodyStyles.id
  INNER JOIN body_style_info bodyStyleInfo ON bodyStyleInfo.id = vehicle.body_style_info_id
  INNER JOIN style_info_types AS styleInfoTypes ON bodyStyleInfo.info = styleInfoTypes.info
  LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
WHERE
  vehicle.region_id = ?
  AND vehicle.vehicle_type = ?
  AND (
    (make.make = ?)
    OR displayMake.make = ?
  )
  AND model.model = ?
  AND modelInfo.info = ?
  AND extraModelInfo.info = ?
  AND bodyStyles.style_{_lngAbbr} = ?
ORDER BY
  styleInfoTypes.info_{_lngAbbr} ASC;",
  region,
  vehicleType,
  make.MakeName,
  make.MakeName,
  model.ModelName,
  modelInfo.Name,
  extraModelInfo.Name,
  bodyStyle.BodyStyleName);

            return bodyStyleInfos;
        }

        /// <summary>
        /// Seventh step: distinct localised rooftop names for the full selection so far, sorted by
        /// name in descending order. The alias is built with nameof(RooftopType.Name), so renaming
        /// that property also renames the column and keeps the mapping.
        /// </summary>
        async public Task<List<RooftopType>> GetRooftopTypes(CRSGlobals.Models.Make make, CRSGlobals.Models.Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo, CRSGlobals.Models.BodyStyle bodyStyle, BodyStyleInfo bodyStyleInfo, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            var rorftopTypes = await asyncDB.QueryAsync<RooftopType>(@$"SELECT DISTINCT
  rooftopType.info_{_lngAbbr} as {nameof(RooftopType.Name)}
FROM
  vehicles vehicle
  INNER JOIN makes make ON make.id = vehicle.make_id
  INNER JOIN models model ON model.id = vehicle.model_id
  INNER JOIN model_info modelInfo ON modelInfo.id = vehicle.model_info_id
  INNER JOIN extra_model_info extraModelInfo ON extraModelInfo.id = vehicle.extra_model_info_id
  INNER JOIN body_style bodyStyle ON bodyStyle.id = vehicle.body_style_id
  INNER JOIN body_styles bodyStyles ON bodyStyle.body_style_id = bodyStyles.id
  INNER JOIN body_style_info bodyStyleInfo ON bodyStyleInfo.id = vehicle.body_style_info_id
  INNER JOIN style_info_types AS styleInfoTypes ON bodyStyleInfo.info = styleInfoTypes.info
  INNER JOIN roof_info_types AS rooftopType ON vehicle.roof_info_type_id = rooftopType.id
  LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
WHERE
  vehicle.region_id = ?
  AND vehicle.vehicle_type = ?
  AND (
    (make.make = ?)
    OR displayMake.make = ?
  )
  AND model.model = ?
  AND modelInfo.info = ?
  AND extraModelInfo.info = ?
  AND bodyStyles.style_{_lngAbbr} = ?
  AND styleInfoTypes.info_{_lngAbbr} = ?
ORDER BY
  Name DESC;",
  region,
  vehicleType,
  make.MakeName,
  make.MakeName,
  model.ModelName,
  modelInfo.Name,
  extraModelInfo.Name,
  bodyStyle.BodyStyleName,
  bodyStyleInfo.Name);

            return rorftopTypes;
        }

        /// <summary>
        /// Eighth step: distinct combinations of start and end year and month, newest start year
        /// first. Years are returned as values from the years table, but months are returned as raw
        /// month ids. The months joins only require those ids to exist; a vehicle whose month row
        /// is missing is dropped.
        /// </summary>
        async public Task<List<ModelYears>> GetModelYears(bool show_uk_identifyer ,CRSGlobals.Models.Make make, CRSGlobals.Models.Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo, CRSGlobals.Models.BodyStyle bodyStyle, BodyStyleInfo bodyStyleInfo, RooftopType rooftopType, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            var yearMonthAvailability = await asyncDB.QueryAsync<ModelYears>(@$"SELECT DISTINCT
  yearStart.year AS YearStart,
  yearEnd.year AS YearEnd,
  vehicle.month_start_id AS MonthStart,
  vehicle.month_end_id AS MonthEnd
FROM
  vehicles vehicle
  INNER JOIN makes make ON make.id = vehicle.make_id
  INNER JOIN models model ON model.id = vehicle.model_id
  INNER JOIN model_info modelInfo ON modelInfo.id = vehicle.model_info_id
  INNER JOIN extra_model_info extraModelInfo ON extraModelInfo.id = vehicle.extra_model_info_id
  INNER JOIN body_style bodyStyle ON bodyStyle.id = vehicle.body_style_id
  INNER JOIN body_styles bodyStyles ON bodyStyle.body_style_id = bodyStyles.id
  INNER JOIN body_style_info bodyStyleInfo ON bodyStyleInfo.id = vehicle.body_style_info_id
  INNER JOIN style_info_types AS styleInfoTypes ON bodyStyleInfo.info = styleInfoTypes.info
  INNER JOIN roof_info_types AS rooftopType ON vehicle.roof_info_type_id = rooftopType.id
  INNER JOIN years yearStart ON yearStart.id = vehicle.year_start_id
  INNER JOIN years yearEnd ON yearEnd.id = vehicle.year_end_id
  INNER JOIN months monthStart ON monthStart.id = vehicle.month_start_id
  INNER JOIN months monthEnd ON monthEnd.id = vehicle.month_end_id
  LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
WHERE
  vehicle.region_id = ?
  AND vehicle.vehicle_type = ?
  AND (
    (make.make = ?)
    OR displayMake.make = ?
  )
  AND model.model = ?
  AND modelInfo.info = ?
  AND extraModelInfo.info = ?
  AND bodyStyles.style_{_lngAbbr} = ?
  AND styleInfoTypes.info_{_lngAbbr} = ?
  AND rooftopType.info_{_lngAbbr} = ?
ORDER BY
  YearStart DESC;",
  region,
  vehicleType,
  make.MakeName,
  make.MakeName,
  model.ModelName,
  modelInfo.Name,
  extraModelInfo.Name,
  bodyStyle.BodyStyleName,
  bodyStyleInfo.Name,
  rooftopType.Name);

            return yearMonthAvailability;
        }

        /// <summary>
        /// Final step: vehicles that match every earlier choice plus the exact year and month
        /// range. The query does not filter on every column (for example fuel type), so several
        /// records can still match, which is why a list is returned.
        /// </summary>
        async public Task<List<Vehicle>> GetVehicle(CRSGlobals.Models.Make make, CRSGlobals.Models.Model model, ModelInfo modelInfo, ExtraModelInfo extraModelInfo, CRSGlobals.Models.BodyStyle bodyStyle, BodyStyleInfo bodyStyleInfo, RooftopType rooftopType, ModelYear modelYear, VehicleType vehicleType, DBRegion region, CancellationToken cancellationToken)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            // Years are compared by value but months by id, the same form in which GetModelYears
            // returns them. The 14 arguments fill the 14 placeholders in the order they are
            // written, starting with region and vehicle type.
            var vehicles = await asyncDB.QueryAsync<Vehicle>(@$"SELECT 
  make.make AS MakeName,
  model.model AS ModelName,
  modelInfo.info AS ModelInfoName,
  extraModelInfo.info AS ExtraModelInfoName,
  bodyStyles.style_{_lngAbbr} AS BodyStyleName,
  styleInfoTypes.info_{_lngAbbr} AS BodyStyleInfoName,
  rooftopType.info_{_lngAbbr} as RooftopTypeName,
  yearStart.year AS YearStart,
  yearEnd.year AS YearEnd,
  vehicle.month_start_id AS MonthStart,
  vehicle.month_end_id AS MonthEnd,
  fuelType.type_{_lngAbbr} as FuelType,
  vehicle.region_id as Region,
  vehicle.vehicle_type as VehicleType,
  vehicle.rec_id as CrsId
FROM
  vehicles vehicle
  INNER JOIN makes make ON make.id = vehicle.make_id
  INNER JOIN models model ON model.id = vehicle.model_id
  INNER JOIN model_info modelInfo ON modelInfo.id = vehicle.model_info_id
  INNER JOIN extra_model_info extraModelInfo ON extraModelInfo.id = vehicle.extra_model_info_id
  INNER JOIN body_style bodyStyle ON bodyStyle.id = vehicle.body_style_id
  INNER JOIN body_styles bodyStyles ON bodyStyle.body_style_id = bodyStyles.id
  INNER JOIN body_style_info bodyStyleInfo ON bodyStyleInfo.id = vehicle.body_style_info_id
  INNER JOIN style_info_types AS styleInfoTypes ON bodyStyleInfo.info = styleInfoTypes.info
  INNER JOIN roof_info_types AS rooftopType ON vehicle.roof_info_type_id = rooftopType.id
  INNER JOIN years yearStart ON yearStart.id = vehicle.year_start_id
  INNER JOIN years yearEnd ON yearEnd.id = vehicle.year_end_id
  INNER JOIN months monthStart ON monthStart.id = vehicle.month_start_id
  INNER JOIN months monthEnd ON monthEnd.id = vehicle.month_end_id
  INNER JOIN fuel_types fuelType ON fuelType.id = vehicle.fuel_type_id
  LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
WHERE
  vehicle.region_id = ?
  AND vehicle.vehicle_type = ?
  AND (
    (make.make = ?)
    OR displayMake.make = ?
  )
  AND model.model = ?
  AND modelInfo.info = ?
  AND extraModelInfo.info = ?
  AND bodyStyles.style_{_lngAbbr} = ?
  AND styleInfoTypes.info_{_lngAbbr} = ?
  AND rooftopType.info_{_lngAbbr} = ?
  AND yearStart.year = ?
  AND yearEnd.year = ?
  AND monthStart.id = ?
  AND monthEnd.id = ?
ORDER BY
  yearStart.year ASC;",
  region,
  vehicleType,
  make.MakeName,
  make.MakeName,
  model.ModelName,
  modelInfo.Name,
  extraModelInfo.Name,
  bodyStyle.BodyStyleName,
  bodyStyleInfo.Name,
  rooftopType.Name,
  modelYear.ModelYearStart,
  modelYear.ModelYearEnd,
  modelYear.ModelMonthStart,
  modelYear.ModelMonthEnd);

            return vehicles;
        }

        /// <summary>
        /// Looks up one record like GetVehicleFromRecId, adding the graphics columns and the
        /// untranslated fuel type code. The graphics join is inner, so a record with no matching
        /// graphics row returns null.
        /// </summary>
        async public Task<VehicleWithGraphicData> GetVehicleWithGraphicData(uint recId)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly);

            var sql = $@" SELECT 
   make.make AS MakeName,
   model.model AS ModelName,
   modelInfo.info AS ModelInfoName,
   extraModelInfo.info AS ExtraModelInfoName,
   bodyStyles.style_{_lngAbbr} AS BodyStyleName,
   styleInfoTypes.info_{_lngAbbr} AS BodyStyleInfoName,
   rooftopType.info_{_lngAbbr} as RooftopTypeName,
   yearStart.year AS YearStart,
   yearEnd.year AS YearEnd,
   vehicle.month_start_id AS MonthStart,
   vehicle.month_end_id AS MonthEnd,
   fuelType.type_{_lngAbbr} as FuelType,
   vehicle.region_id as Region,
   vehicle.vehicle_type as VehicleType,
   vehicle.rec_id as CrsId,
   graphic.vehicle_file_nr AS VehicleGraphicFileNumber,
   graphic.components AS VehicleGraphicComponents,
   graphic.upd_version AS VehicleGraphicUpdVersion,
   graphic.upd_package AS VehicleGraphicUpdPackage,
   graphic.release AS VehicleGraphicGraphicRelease,
   fuelType.type AS FuelTypeType
 FROM
   vehicles vehicle
   INNER JOIN makes make ON make.id = vehicle.make_id
   INNER JOIN models model ON model.id = vehicle.model_id
   INNER JOIN model_info modelInfo ON modelInfo.id = vehicle.model_info_id
   INNER JOIN extra_model_info extraModelInfo ON extraModelInfo.id = vehicle.extra_model_info_id
   INNER JOIN body_style bodyStyle ON bodyStyle.id = vehicle.body_style_id
   INNER JOIN body_styles bodyStyles ON bodyStyle.body_style_id = bodyStyles.id
   INNER JOIN body_style_info bodyStyleInfo ON bodyStyleInfo.id = vehicle.body_style_info_id
   INNER JOIN style_info_types AS styleInfoTypes ON bodyStyleInfo.info = styleInfoTypes.info
   INNER JOIN roof_info_types AS rooftopType ON vehicle.roof_info_type_id = rooftopType.id
   INNER JOIN years yearStart ON yearStart.id = vehicle.year_start_id
   INNER JOIN years yearEnd ON yearEnd.id = vehicle.year_end_id
   INNER JOIN months monthStart ON monthStart.id = vehicle.month_start_id
   INNER JOIN months monthEnd ON monthEnd.id = vehicle.month_end_id
   INNER JOIN fuel_types fuelType ON fuelType.id = vehicle.fuel_type_id
   INNER JOIN graphics graphic ON graphic.id =  vehicle.graphic_id
   LEFT JOIN makes displayMake ON displayMake.id = vehicle.display_make_id
 WHERE
   vehicle.rec_id = ?";

            return await asyncDB.FindWithQueryAsync<VehicleWithGraphicData>(sql, recId).ConfigureAwait(continueOnCapturedContext: true);
        }

        /// <summary>
        /// Lists graphics files with their update version, package and release, ordered by file
        /// number. DISTINCT covers all four columns, so one file number can appear more than once
        /// when those values differ. Any failure is logged and yields an empty read-only list.
        /// </summary>
        async public Task<IReadOnlyList<VehicleGraphic>> GetVehicleFileList()
        {
            try
            {
                var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

                var graphics = await asyncDB.QueryAsync<com.fennozo.CRSData.Local.Models.graphics>(@"SELECT DISTINCT vehicle_file_nr, upd_version, upd_package, release
FROM graphics
ORDER BY vehicle_file_nr");

                var toReturn = new List<VehicleGraphic>();

                toReturn.AddRange(graphics.Select(g => new VehicleGraphic(g.vehicle_file_nr, g.upd_version, g.upd_package, g.release)));

                return toReturn;

            }
            catch (SQLiteException ex)
            {
                LogException(ex);
                int error = (int)Errors.LOCALCRSDATAACCESS_GETVEHICLEFILELIST_SQLITE_ERROR;

                _logger.Error(ex, $"GetVehicleFileList SQLiteException, error: {error}");
            }
            catch (Exception ex)
            {
                LogException(ex);
                int error = (int)Errors.LOCALCRSDATAACCESS_GETVEHICLEFILELIST_GENERAL_ERROR;

                _logger.Error(ex, $"GetVehicleFileList General Exception, error: {error}");
            }
            finally
            {
                if (_resetPool)
                {
                    SQLiteAsyncConnection.ResetPool();
                }
            }

            return Array.Empty<VehicleGraphic>();
        }

        /// <summary>
        /// Returns the release of the first row the distinct-release query yields. The query has no
        /// ORDER BY, so when graphics holds several releases the statement does not fix which one
        /// comes first. No rows, or a caught error, give an empty string.
        /// </summary>
        async public Task<string> GetReleaseVersionAsync()
        {
            // The error variable is declared in the loop header and the loop runs once. On success
            // the method leaves through the return inside the try, and the finally block still
            // runs before the method returns.
            for (int STATE = 1, NUM_STATES = 1, error = 0; STATE <= NUM_STATES && error == 0; STATE++)
            {
                switch (STATE)
                {
                    case 1:
                        try
                        {
                            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

                            var ret = await asyncDB.QueryAsync<com.fennozo.CRSData.Local.Models.graphics>(@"SELECT DISTINCT g.release
FROM graphics g;");
                            // An empty result list falls through to the empty-string return at the
                            // end of the method.
                            if (ret != null)
                            {
                                var releaseData = ret.FirstOrDefault();
                                if (releaseData != null)
                                {
                                    return releaseData.release;
                                }
                            }
                        }
                        catch (SQLiteException ex)
                        {
                            LogException(ex);
                            error = (int)Errors.LOCALCRSDATAACCESS_GETRELEASEVERSIONASYNC_SQLITE_ERROR;

                            _logger.Error(ex, $"GetCrsVehicleInfo SQLiteException, error: {error}");
                        }
                        catch (Exception ex)
                        {
                            LogException(ex);
                            error = (int)Errors.LOCALCRSDATAACCESS_GETRELEASEVERSIONASYNC_GENERAL_ERROR;

                            _logger.Error(ex, $"GetCrsVehicleInfo General Exception, error: {error}");
                        }
                        finally
                        {
                            if (_resetPool)
                            {
                                SQLiteAsyncConnection.ResetPool();
                            }
                        }
                        break;
                }
            }

            return string.Empty;
        }


        /// <summary>
        /// Returns distinct fuel type codes with their text for one model, region and graphics
        /// file. Rows whose model info is the literal text ? are excluded; the quoted ? is text, so
        /// the three arguments fill the three real placeholders.
        /// </summary>
        async public Task<IReadOnlyList<FuelType>> GetModelSpecificTranslatedCrsFuelTypes(CRSGlobals.Models.Model model, uint region_id, string vehicle_file_nr)
        {
            try
            {
                var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

                var types = await asyncDB.QueryAsync<fuel_types>(@"SELECT DISTINCT
    fuelType.type,
    fuelType.type_enu AS translated_type
FROM
    vehicles vehicle
    JOIN graphics graphic ON vehicle.graphic_id = graphic.id
    JOIN fuel_types fuelType ON vehicle.fuel_type_id = fuelType.id
    INNER JOIN models model ON model.id = vehicle.model_id
    JOIN model_info modelInfo ON vehicle.model_info_id = modelInfo.id
WHERE
    graphic.vehicle_file_nr = ?
    AND modelInfo.info <> '?'
    AND vehicle.region_id = ?
    AND model.model = ?", vehicle_file_nr, region_id, model.ModelName);

                var toReturn = new List<FuelType>();

                // Each row becomes a FuelType of code and text. The text always comes from the
                // type_enu column, whatever language Initialise set.
                toReturn.AddRange(types.Select(ft => new FuelType(ft.type, ft.translated_type)));

                return toReturn;
            }
            catch (SQLiteException ex)
            {
                LogException(ex);
                int error = (int)Errors.LOCALCRSDATAACCESS_GETMODELSPECTRANSCRSFUELTYPES_SQLITE_ERROR;

                _logger.Error(ex, $"GetModelSpecificCrsFuelTypes SQLiteException, error: {error}");
            }
            catch (Exception ex)
            {
                LogException(ex);
                int error = (int)Errors.LOCALCRSDATAACCESS_GETMODELSPECTRANSCRSFUELTYPES_GENERAL_ERROR;

                _logger.Error(ex, $"GetModelSpecificCrsFuelTypes General Exception, error: {error}");
            }
            finally
            {
                if (_resetPool)
                {
                    SQLiteAsyncConnection.ResetPool();
                }
            }

            return Array.Empty<FuelType>();
        }

        /// <summary>
        /// Maps a locale to the column suffix used by the translated-text tables; any locale not
        /// listed falls back to enu. For example, LOCALE_GER selects att_text_ger or std_text_ger.
        /// </summary>
        private static string GetLocaleColumnSuffix(CRSLocale locale)
        {
            return locale switch
            {
                CRSLocale.LOCALE_NLD => "nld",
                CRSLocale.LOCALE_GER => "ger",
                CRSLocale.LOCALE_FRA => "fra",
                CRSLocale.LOCALE_ESP => "esp",
                CRSLocale.LOCALE_POR => "por",
                CRSLocale.LOCALE_ITA => "ita",
                CRSLocale.LOCALE_POL => "pol",
                CRSLocale.LOCALE_CZE => "cze",
                CRSLocale.LOCALE_SWE => "swe",
                CRSLocale.LOCALE_DAN => "dan",
                CRSLocale.LOCALE_NOR => "nor",
                CRSLocale.LOCALE_FIN => "fin",
                CRSLocale.LOCALE_HUN => "hun",
                CRSLocale.LOCALE_HRV => "hrv",
                CRSLocale.LOCALE_HEB => "heb",
                CRSLocale.LOCALE_SLV => "slv",
                CRSLocale.LOCALE_RUS => "rus",
                CRSLocale.LOCALE_ARA => "ara",
                CRSLocale.LOCALE_UKR => "ukr",
                _ => "enu",
            };
        }

        /// <summary>
        /// Loads the attribute text table for one locale into a dictionary from string id to text.
        /// If str_id values repeat, ToDictionary throws and the general catch returns an empty
        /// dictionary; a missing locale column ends the same way through the SQLite catch.
        /// </summary>
        public Dictionary<long, string> GetAttText(CRSLocale locale)
        {
            try
            {
                // Uses a synchronous connection, unlike the async methods, so the caller blocks
                // until the whole table has been read.
                var asyncDB = new SQLiteConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

                var attText = asyncDB.Query<trans_text>(@"select str_id, att_text_" + GetLocaleColumnSuffix(locale) + " as text from trans_text_att");
                return attText.ToDictionary(x => x.str_id, x => x.text);
            }
            catch (SQLiteException ex)
            {
                LogException(ex);
                int error = (int)Errors.LOCALCRSDATAACCESS_GETATTTEXT_SQLITE_ERROR;

                _logger.Error(ex, $"{nameof(GetAttText)} SQLiteException, error: {error}");
            }
            catch (Exception ex)
            {
                LogException(ex);
                int error = (int)Errors.LOCALCRSDATAACCESS_GETATTTEXT_GENERAL_ERROR;

                _logger.Error(ex, $"{nameof(GetAttText)} General Exception, error: {error}");
            }
            finally
            {
                if (_resetPool)
                {
                    SQLiteAsyncConnection.ResetPool();
                }
            }

            return new Dictionary<long, string>();
        }

        /// <summary>
        /// Same as GetAttText, but for the standard text table trans_text_std and its std_text_
        /// columns. Repeated ids or errors also give an empty dictionary.
        /// </summary>
        public Dictionary<long, string> GetStdText(CRSLocale locale)
        {
            try
            {
                var asyncDB = new SQLiteConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

                var stdText = asyncDB.Query<trans_text>(@"select str_id, std_text_" + GetLocaleColumnSuffix(locale) + " as text from trans_text_std");
                return stdText.ToDictionary(x => x.str_id, x => x.text);
            }
            catch (SQLiteException ex)
            {
                LogException(ex);
                int error = (int)Errors.LOCALCRSDATAACCESS_GETSTDTEXT_SQLITE_ERROR;

                _logger.Error(ex, $"{nameof(GetStdText)} SQLiteException, error: {error}");
            }
            catch (Exception ex)
            {
                LogException(ex);
                int error = (int)Errors.LOCALCRSDATAACCESS_GETSTDTEXT_GENERAL_ERROR;

                _logger.Error(ex, $"{nameof(GetStdText)} General Exception, error: {error}");
            }
            finally
            {
                if (_resetPool)
                {
                    SQLiteAsyncConnection.ResetPool();
                }
            }

            return new Dictionary<long, string>();
        }

        /// <summary>
        /// Logs the exception message and, when present, the inner exception message; only one
        /// level of nesting is written. The calling catch blocks then log the full exception again
        /// with its error code.
        /// </summary>
        private void LogException(Exception ex)
        {
            if (ex != null)
            {
                _logger.Error(ex.Message);
                if (ex.InnerException != null)
                {
                    _logger.Error(ex.InnerException.Message);
                }
            }
        }

        /// <summary>
        /// Returns the distinct vehicle type ids that have at least one vehicle in the region, in
        /// ascending order. Exceptions are not caught here.
        /// </summary>
        async public Task<List<CRSGlobals.Constants.Enums.VehicleType>> GetAvailableVehicleTypesForRegion(DBRegion region, CancellationToken cancellationToken)
        {
            var asyncDB = new SQLiteAsyncConnection(_dbPath, SQLiteOpenFlags.ReadOnly, true);

            var vehicleTypes = await asyncDB.QueryAsync<vehicle_types>(@"SELECT DISTINCT
  vt.id
FROM
  vehicle_types vt
INNER JOIN vehicles v ON v.vehicle_type = vt.id
WHERE
  v.region_id = ?
ORDER BY
  vt.id", region);

            // Each id is cast straight to VehicleType, so an id with no named enum member is still
            // returned as a plain numeric value.
            return vehicleTypes.Select(vt => (VehicleType)vt.id).ToList();
        }
    }
}
