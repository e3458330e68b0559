using System;
using System.Linq;
using System.Threading.Tasks;

using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.GraphicService.Interfaces;

using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;

using global::CRS.Fennozo.Resources.Windows;

using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.GraphicService
{
    public class LocalGraphicService : ILocalGraphicService, IGraphicService
    {
        #region Fields

        private readonly ILogger<LocalGraphicService> _logger;
        private readonly ILocalDataAccessService _localDataAccessService;
        private readonly IVehicleGraphicHelperFunctions _vehicleGraphicHelperFunctions;
        private readonly IFileSystemService _fileSystemService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly ICRSPreferenceService _preferenceService;

        /// <summary>
        /// Used only by ExtractMpfzFile to unpack the vehicle archive.
        /// </summary>
        private readonly Compression.Data.IZipCompressedDataHandler _zipHandler;

        private readonly IDeviceInfo _deviceInfoService;

        /// <summary>
        /// Set by GetSvg from the engine allocation result, checked by PrepareSVGGeneration, and
        /// cleared when a CRSException disposes the engine in GenerateSVGAsync.
        /// </summary>
        private bool _allocated = false;
        /// <summary>
        /// Set true once the .mpf file has been handed to the engine, and set false when the source
        /// archive is missing.
        /// </summary>
        private bool _mpfLoaded = false;

        #endregion

        #region Constructor

        public LocalGraphicService(
            ILogger<LocalGraphicService> logger,
            ILocalDataAccessService localDataAccessService,
            IVehicleGraphicHelperFunctions vehicleGraphicHelperFunctions,
            IFileSystemService fileSystemService,
            IDeviceHelperFunctions deviceHelperFunctions,
            Compression.Data.IZipCompressedDataHandler zipHandler,
            IDeviceInfo deviceInfoService,
            ICRSPreferenceService preferenceService,
            IActivationHelperFunctions activationHelperFunctions
            )
        {
            _logger = logger;
            _localDataAccessService = localDataAccessService;
            _vehicleGraphicHelperFunctions = vehicleGraphicHelperFunctions;
            _fileSystemService = fileSystemService;
            _deviceHelperFunctions = deviceHelperFunctions;
            _zipHandler = zipHandler;
            _deviceInfoService = deviceInfoService;
            _preferenceService = preferenceService;
            _activationHelperFunctions = activationHelperFunctions;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The address of an empty SVG document, shown where there is no graphic.
        /// </summary>
        public Uri? GetEmptySvgUrl => new Uri("data:image/svg+xml,%3Csvg%20xmlns%3D%22http%3A%2F%2Fwww.w3.org%2F2000%2Fsvg%22%2F%3E");

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Async Method for generating the Datasheet.
        /// </summary>
        public async Task<SvgLink> GetSvg(int crsVehicleId, Dimensions dimensions, SvgMetaData svgMetaData, IProgress<string> progressStatus, System.Threading.CancellationToken cancellationToken)
        {
            // Allocation has to come first, because PrepareSVGGeneration throws code 38201 when
            // _allocated is false.
            _allocated = _vehicleGraphicHelperFunctions.AllocateSvgEngine();
            // Preferences are loaded here because the activation, language, dark mode and region
            // settings used further down are all read from CRSPreferences.
            _preferenceService.Load();

            await _localDataAccessService.Initialise();
            // Convert.ToUInt32 throws OverflowException for a negative crsVehicleId, so such ids
            // fail before any database lookup.
            VehicleWithGraphic vehicleWithGraphData = await _localDataAccessService.GetVehicleWithGraphDataById(Convert.ToUInt32(crsVehicleId));

            var svgContent = await GenerateSVGAsync(vehicleWithGraphData, svgMetaData, dimensions.Width, dimensions.Height, progressStatus);

            // WriteVehicleOutputAsync is called with its default name, so every call writes to the
            // same vehicle.svg path in the temp folder. The SvgLink pairs that address with the
            // vehicle file number.
            return new SvgLink(await WriteVehicleOutputAsync(svgContent), vehicleWithGraphData.VehicleGraphic.VehicleGraphicVehicleFileNr);
        }

        #endregion

        #region Shared Methods

        /// <summary>
        /// Method to generate the SVG file. The svg graphic is returned as string.
        /// </summary>
        private async Task<string> GenerateSVGAsync(VehicleWithGraphic vehicle, SvgMetaData svgMetaData, double graphicWidth, double graphicHeight, IProgress<string> progressStatus)
        {
            _logger.LogTrace("Executing LocalGraphicService::GenerateSVGAsync");

            // The activation is read from the XML store in offline mode with the current
            // preferences. It supplies the product for the description and the lite-edition check
            // in PrepareSVGGeneration.
            var currentActivation = _activationHelperFunctions.InitialiseActivationObject(
                CRSSubscription.ActivationInformationStoreType.XML,
                CRSSubscription.Source.OFFLINE,
                _preferenceService.CRSPreferences);
            var errorResult = await currentActivation.LoadSubscriptionInfo();
            // A non-zero result is turned straight into a CRSException carrying that code. This
            // check sits outside the try, so the engine cleanup below does not run for it.
            if (errorResult != 0 /* no errors */)
            {
                throw CRSException.Create(errorResult);
            }

            try
            {
                string appVersion = _deviceInfoService.GetSoftwareVersion();
                // Both versions are used twice: in the description text and in SetVehicleFileInfo
                // inside PrepareSVGGeneration.
                string databaseVersion = await GetDatabaseVersionAsync();

                await PrepareSVGGeneration(progressStatus, vehicle, svgMetaData, appVersion, databaseVersion, currentActivation);

                string description = GetGraphicDescription(vehicle, currentActivation.SubscriptionInfo.Product, appVersion, databaseVersion);
                // The engine exports the components at the requested width and height, with the
                // vehicle's string form as title, the built description and the dark-mode
                // preference.
                string svgContent = _vehicleGraphicHelperFunctions.ExportSvgBuffer(graphicWidth, graphicHeight, vehicle.VehicleGraphic.VehicleGraphicComponents, vehicle.ToString()!, description, _preferenceService.CRSPreferences.DarkMode, 4194304u);
                // The export reports failure through GetLastError rather than an exception. So the
                // error code is checked first, and only then is the returned text tested for being
                // blank.
                errorResult = _vehicleGraphicHelperFunctions.GetLastError();

                if (errorResult != 0 /* no errors */)
                {
                    _logger.LogError($"{nameof(GenerateSVGAsync)}::ExportSvgBuffer generated error: {errorResult}");
                    throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_GENERATESVG_GENERATE_SVGSTRING_FAILED, new InvalidOperationException($"ExportSvgBuffer library error: {errorResult}"));
                }
                if (string.IsNullOrWhiteSpace(svgContent))
                {
                    _logger.LogError("GenerateSVGAsync:: An empty svg string was generated");
                    throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_GENERATESVG_SVGSTRING_EMPTY);
                }

                return svgContent;
            }
            catch (CRSException)
            {
                _vehicleGraphicHelperFunctions.DisposeSvgEngine();
                _allocated = false;
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped as code 38205 with the original as inner
                // exception; this path does not dispose the engine.
                _logger.LogError("GenerateSVGAsync:: A general exception occurred");
                throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_GENERATESVG_CAUSED_EXCEPTION, ex);
            }
        }

        #endregion

        #region Private Methods


        /// <summary>
        /// Generates the description for the graphic.
        /// </summary>
        /// <param name="vehicle">The graphic vehicle.</param>
        /// <param name="activatedProduct">The activated product.</param>
        /// <param name="softwareVersion">The software version.</param>
        /// <param name="databaseVersion">The database version.</param>
        /// <returns>A description that can be used in the graphic.</returns>
        private static string GetGraphicDescription(VehicleWithGraphic vehicle, CRSProduct activatedProduct, string softwareVersion, string databaseVersion)
        {
            // The activated product is mapped to its display name for placeholder 0 of the
            // description template.
            var productName = Product.GetProductName(activatedProduct);

            // Fills the seven placeholders of the SVG_DESCRIPTION resource in the order numbered
            // beside the arguments. Slot 4 gets null, which string.Format renders as an empty
            // string.
            return string.Format(
                Resource.SVG_DESCRIPTION,
                    productName,                                       // 0
                    softwareVersion,                                   // 1
                    vehicle.VehicleGraphic.VehicleGraphicVehicleFileNr,// 2
                    vehicle.VehicleGraphic.VehicleGraphicUpdVersion,   // 3
                    /* no access to blob through API => */ null,       /*4*/
                    DatabaseRegion.localisedDBRegion(vehicle.VehicleRegion), // 5
                    databaseVersion);  // 6
        }

        /// <summary>
        ///  Prepare the SVG for generation.
        /// </summary>
        /// <param name="progressStatus">The status update.</param>
        /// <param name="vehicle">The vehicle.</param>
        /// <param name="svgMetaData">The svg meta data.</param>
        private async Task PrepareSVGGeneration(IProgress<string> progressStatus, VehicleWithGraphic vehicle,
            SvgMetaData svgMetaData,
            string softwareVersion, string databaseVersion,
            CRSSubscription.IActivation? currentActivation)
        {
            // Checks that the engine is allocated and makes the .mpf file available. It then
            // configures the engine in order: defaults, text factory, interface strings, file
            // load, photos, fuel types, file info and registration info.
            _logger.LogTrace("Executing LocalGraphicService::PrepareSVGGeneration");

            // Because inlineImages stays false, the footer logo uses the relative Logos path and
            // the photo check below never skips on its third clause.
            bool inlineImages = false; // define Svg Flag, whether to parse Blob data as base64-encoded string data or not

            // Guards against calling the engine before GetSvg has allocated it.
            if (!_allocated)
            {
                _logger.LogError("GenerateSVGAsync:: SvgEngine not allocated");

                throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_GENERATESVG_SVGENGINE_NOT_ALLOCATED); // Allocating svg engine failed
            }

            // Both names come from the vehicle file number. For example, 12345 gives
            // data-folder/12345.mpfz as the source and temp-folder/12345.mpf as the target.
            var archiveName = $"{vehicle.VehicleGraphic.VehicleGraphicVehicleFileNr}.mpfz";
            var sourceMpfz = _fileSystemService.CombinePaths(_deviceHelperFunctions.GetDataFolderPath(), archiveName);

            var fileName = $"{vehicle.VehicleGraphic.VehicleGraphicVehicleFileNr}{".mpf"}";
            var mpfFilePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.GetTempFolderPath(), fileName);

            _logger.LogInformation("GenerateSVGAsync:: Full modus detected, setting mpfz source path to " + vehicle.VehicleGraphic.VehicleGraphicVehicleFileNr + ".mpfz");

            progressStatus.Report(Resource.EXTRACTING_DATA_FILE);

            // An already extracted .mpf in the temp folder is reused, so the archive is only
            // unpacked on the first request for that vehicle file number or after the temp file is
            // removed.
            if (!_fileSystemService.FileExists(mpfFilePath))
            {
                await ExtractMpfzFile(sourceMpfz, mpfFilePath);
            }
            _logger.LogInformation("GenerateSVGAsync:: File found: " + mpfFilePath);

            // set location of footer logo
            string footerLogo = inlineImages
                ? _fileSystemService.CombinePaths(_deviceHelperFunctions.GetTempFolderPath(), "Logos", "crs_footer_logo.svg")
                : _fileSystemService.CombinePaths("Logos", "crs_footer_logo.svg");


            progressStatus.Report(Resource.GENERATING_DATASHEET);

            // The null-forgiving operator relies on GenerateSVGAsync having already used this
            // activation to load subscription info. The subscribed product decides the CRS mode
            // passed to the engine.
            var crsMode = currentActivation!.SubscriptionInfo.Product.ToCrsMode();
            _logger.LogInformation("GenerateSVGAsync:: Initialize svg graphics engine");
            _vehicleGraphicHelperFunctions.InitDefaultValues(vehicle.VehicleRegion, _preferenceService.CRSPreferences.CRS_Language, crsMode, _deviceHelperFunctions.GetTempFolderPath(), footerLogo, inlineImages);
            // The data access service is initialised again right before it is handed to the
            // SvgTextFactory on the next line.
            await _localDataAccessService.Initialise();

            _vehicleGraphicHelperFunctions.SetSvgTextFactory(new SvgTextFactory(_localDataAccessService, _preferenceService.CRSPreferences.CRS_Language));

            _logger.LogInformation("GenerateSVGAsync:: Parse language specific interface strings to svg graphics engine");
            _vehicleGraphicHelperFunctions.ParseLanguageSpecificInterfaceStrings();

            _logger.LogInformation("GenerateSVGAsync:: Create vehicle description string for svg graphics engine");
            _logger.LogInformation("{Method}:: Load mpf file {0} in svg graphics engine", nameof(GenerateSVGAsync), mpfFilePath);
            // The engine loads the extracted file from the temp folder. _mpfLoaded is set straight
            // afterwards, without a result check.
            _vehicleGraphicHelperFunctions.ReadMultiPlatformFileAsync(mpfFilePath);
            _mpfLoaded = true;

            _logger.LogInformation("GenerateSVGAsync:: Check photos and determine buffer size");
            // Photos are only considered outside the lite edition, and only when the loaded file
            // reports CRS photos. If no file matching number*.jpg exists in the temp folder, the
            // engine is given an empty file name through ExportCrsPhotoFileData.
            if (!currentActivation.SubscriptionInfo.InLiteEdition()
                && _vehicleGraphicHelperFunctions.HasCrsPhotos()
                && !inlineImages)
            {
                var photoFileNames = _fileSystemService.GetDirectoryContent(_deviceHelperFunctions.GetTempFolderPath(), $"{vehicle.VehicleGraphic.VehicleGraphicVehicleFileNr}*.jpg");
                if (!photoFileNames.Any())
                {
                    _vehicleGraphicHelperFunctions.ExportCrsPhotoFileData("");
                }
            }

            // get CRS fuel types and SAFE-5-specific fuel types for the vehicle
            var (crsFuelTypeNames, safe5FuelTypeTranslatedNames) = await GetModelSpecificCrsFuelTypesAsync(vehicle);

            _logger.LogInformation("GenerateSVGAsync:: Parse CRS fuel type string to svg graphics engine: " + crsFuelTypeNames);
            // A blank fuel list leaves the engine's fuel type unset instead of sending an empty
            // string.
            if (!string.IsNullOrWhiteSpace(crsFuelTypeNames))
            {
                _vehicleGraphicHelperFunctions.SetCrsFuelType(crsFuelTypeNames);
            }

            _logger.LogInformation("GenerateSVGAsync:: Set vehicle file info");
            // ModelRecId is passed as text together with the file number, file version and
            // database version.
            _vehicleGraphicHelperFunctions.SetVehicleFileInfo(vehicle.ModelRecId.ToString(), vehicle.VehicleGraphic.VehicleGraphicVehicleFileNr, vehicle.VehicleGraphic.VehicleGraphicUpdVersion, databaseVersion);

            _logger.LogInformation("GenerateSVGAsync:: Set vehicle registration info if applicable");
            // With metadata present, its registration, fuel and weight are shown. Without it,
            // registration and weight are empty, and the translated fuel names from
            // GetModelSpecificCrsFuelTypesAsync become the fuel description.
            if (svgMetaData != null)
            {
                // base decision on the vehicle file version itself, rather than metadata that is encoded in it which explicitly mentions the version.
                bool isAtLeastVersion = true;
                // isAtLeastVersion stays true when the file version does not parse as
                // System.Version. For example, file version 2.1 against metadata version 2.0 gives
                // true, and 1.9 gives false.
                if (System.Version.TryParse(vehicle.VehicleGraphic.VehicleGraphicUpdVersion, out var currentVersion))
                {
                    isAtLeastVersion = currentVersion >= svgMetaData.VehicleFileVersion;
                }

                // A weight of 1500 becomes the text 1500 kg; when no uint weight is present, null
                // is passed.
                _vehicleGraphicHelperFunctions.SetVehicleRegistrationInfo(svgMetaData?.RegistrationNumber, svgMetaData?.FuelTypeDescription, svgMetaData?.WeightInKg is uint weight ? $"{weight} kg" : null, isAtLeastVersion);
            }
            else
            {
                _vehicleGraphicHelperFunctions.SetVehicleRegistrationInfo(string.Empty, safe5FuelTypeTranslatedNames, string.Empty, true);
            }
        }

        /// <summary>
        /// Extract the archive containing the vehicle graphic.
        /// </summary>
        /// <param name="sourceMpfz">The filename of the wanted mpfz-archive.</param>
        /// <param name="targetMpf">The file name for the extracted mpfz-archive.</param>
        private async Task ExtractMpfzFile(string sourceMpfz, string targetMpf)
        {
            try
            {
                // The archive is unpacked into the directory of the target path with overwrite on.
                // The target check at the end then confirms that the archive produced a file with
                // the expected name.
                var zipData = new Compression.Models.CompressedFileInfoModel
                {
                    SourceArchiveFileName = sourceMpfz,
                    DestinationDirectoryName = _fileSystemService.GetDirectoryName(targetMpf),
                    OverwriteExistingFiles = true
                };

                _logger.LogInformation("GenerateSVGAsync:: Checking path " + sourceMpfz);
                // A missing source archive disposes the engine and throws code 38204 with a
                // localised message naming the path. GenerateSVGAsync's CRSException handler then
                // also clears _allocated.
                if (_fileSystemService.FileExists(sourceMpfz))
                {
                    _logger.LogInformation("{Method}:: Extracting to file: {0}", nameof(GenerateSVGAsync), targetMpf);
                    await _zipHandler.ExtractFileAsync(zipData);
                }
                else
                {
                    _logger.LogError("GenerateSVGAsync:: File not found: " + sourceMpfz);

                    string errorMessage = Resource.SVGGRAPHIC_DATASHEET_FAILED_TO_LOAD + Environment.NewLine +
                        string.Format(Resource.SVGGRAPHIC_DATASHEET_FILE_NOT_FOUND, Environment.NewLine, sourceMpfz);

                    _mpfLoaded = false;
                    _vehicleGraphicHelperFunctions.DisposeSvgEngine();

                    throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_SOURCE_FILE_NOT_FOUND, errorMessage);
                }
            }
            catch (CRSException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError("ExtractMpfzFile:: A general exception occurred");
                throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_EXTRACTMPFZFILE_CAUSED_EXCEPTION, ex);
            }

            // Extraction can succeed without producing the expected file, for example when the
            // archive holds a differently named entry. That case is reported separately as code
            // 38209.
            if (!_fileSystemService.FileExists(targetMpf))
            {
                _logger.LogError($"ExtractMpfzFile:: File not found, Failed to extract to file: " + targetMpf);
                string errorMessage = Resource.SVGGRAPHIC_DATASHEET_FAILED_TO_LOAD + Environment.NewLine +
                    string.Format(Resource.SVGGRAPHIC_DATASHEET_FILE_NOT_FOUND, Environment.NewLine, targetMpf);

                throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_MPF_FILE_NOT_FOUND, errorMessage);
            }
        }

        /// <summary>
        /// Gets a list with CRS fuel types allowed for vehicle model specific fuel selection together with Safe5-specific fuel type codes and the selected CRS fuel type.
        /// </summary>
        /// <param name="vehicle">The vehicle.</param>
        /// <returns> A tuple containing:<br/>
        /// Item1 => list names of the available CRS fuel types for the vehicle model and the selected CRS fuel type (as configured on the back-end).<br/>
        /// Item2 => list with translated names of the available CRS fuel types for the vehicle model and the selected CRS fuel type (as configured on the back-end), except for the Safe5 fuels <br/>
        /// translations which are in the Safe-5 database context.
        /// </returns>
        private async Task<(string, string)> GetModelSpecificCrsFuelTypesAsync(VehicleWithGraphic vehicle)
        {
            // Returns the untranslated and the translated fuel names as two comma-separated
            // strings, for the engine's fuel type and the registration fallback.
            _logger.LogTrace("Executing LocalGraphicService::GetModelSpecificCrsFuelTypesAsync");

            try
            {
                // A model name of exactly "?" switches to the model-specific fuel list from the
                // database. A null name fails this test and falls through to the vehicle's single
                // FuelType.
                if (vehicle.VehicleModelInfo.ModelInfoName?.Equals("?", StringComparison.InvariantCulture) == true)
                {
                    var fuelTypes = await _localDataAccessService.GetModelSpecificTranslatedCrsFuelTypes(vehicle.VehicleModel, (uint)vehicle.VehicleRegion, vehicle.VehicleGraphic.VehicleGraphicVehicleFileNr);

                    // Each entry contributes its FuelName to the first string and its
                    // TranslatedFuelName, or else FuelName, to the second. For example,
                    // Petrol/Benzin and Diesel with no translation give ("Petrol, Diesel",
                    // "Benzin, Diesel"); a null or empty list gives two empty strings.
                    return (fuelTypes is not null && fuelTypes.Any()
                     ? (string.Join(", ", fuelTypes.Select(ft => ft?.FuelName ?? string.Empty))
                        , string.Join(", ", fuelTypes.Select(ft => ft?.TranslatedFuelName ?? ft?.FuelName ?? string.Empty)))
                     : (string.Empty, string.Empty));
                }

                // Without a model-specific list, the vehicle's own fuel type is used with the same
                // translated-then-plain fallback, or two empty strings when it is null.
                return vehicle.FuelType is null ? (string.Empty, string.Empty) : (vehicle.FuelType?.FuelName ?? string.Empty, vehicle.FuelType?.TranslatedFuelName ?? vehicle.FuelType?.FuelName ?? string.Empty);
            }
            catch (CRSException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_GETMODELSPECIFICCRSFUELTYPESASYNC_CAUSED_EXCEPTION, ex);
            }
        }

        /// <summary>
        /// Async method for Writing the content to a text file and getting its address.
        /// </summary>
        private async Task<Uri> WriteVehicleOutputAsync(string content, string fileName = "vehicle.svg")
        {
            _logger.LogTrace("Executing LocalGraphicService::WriteVehicleOutputAsync");
            _logger.LogInformation("WriteVehicleOutputAsync:: Target file = " + fileName);

            // Blank content is rejected with code 38206 before anything is written.
            if (String.IsNullOrWhiteSpace(content))
            {
                _logger.LogError("WriteVehicleOutputAsync:: An empty svg string was found");
                throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_WRITEVEHICLEOUTPUT_EMPTY_SVG_CONTENT, new ArgumentNullException(nameof(content)));
            }

            string svgFilePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.GetTempFolderPath(), fileName);
            // Prepends the Mark of the Web comment line used by Windows browsers, ahead of the SVG
            // markup.
            content = "<!-- saved from url=(0014)about:internet -->" + Environment.NewLine + content;
            try
            {
                _logger.LogInformation("WriteVehicleOutputAsync:: Starting write of vehicle content to file");
                await _fileSystemService.UnsafeWriteToFileAsync(_fileSystemService.CombinePaths(_deviceHelperFunctions.GetTempFolderPath(), svgFilePath), content);
            }
            catch (System.IO.IOException)
            {
                throw;
            }

            _logger.LogInformation("WriteVehicleOutputAsync:: Transforming filepath for web");

            /*
             * Handling a 'Windows path' to work with Browser and CSP: 
             * By getting the full path returned by GetTempFolderPath
             * we have to convert that to the right format,
             * so it is accepted as source (src) for the Dataschreet View.
             */
             
            string rootDrive = svgFilePath.Substring(0,1);
            svgFilePath = svgFilePath.Replace(rootDrive + ":\\"
                                              , "file://" + rootDrive.ToLower() + ":/");
            svgFilePath = svgFilePath.Replace("\\", "/");
            return new Uri(svgFilePath);
        }

        /// <summary>
        /// Gets the current database version.
        /// </summary>
        /// <returns>The current database version.</returns>
        private async Task<string> GetDatabaseVersionAsync()
        {
            // Returns an empty string only if the service itself returns one. Non-CRS failures are
            // wrapped as code 38208, while CRSExceptions pass through.
            _logger.LogTrace("Executing LocalGraphicService::GetDatabaseVersionAsync");

            // get database version
            string databaseVersion = string.Empty;

            try
            {
                await _localDataAccessService.Initialise();
                databaseVersion = await _localDataAccessService.GetCurrentDatabaseVersion();
            }
            catch (CRSException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_GETDATABASEVERSIONASYNC_CAUSED_EXCEPTION, ex);
            }

            return databaseVersion;
        }

        #endregion Private Methods

        #region Errors Enum
        /// <summary>
        /// Error codes 38201 to 38210 raised by this service; each is cast to int when passed to
        /// CRSException.Create.
        /// </summary>
        private enum Errors
        {
            LOCALGRAPHICSERVICE_GENERATESVG_SVGENGINE_NOT_ALLOCATED = 38201,
            LOCALGRAPHICSERVICE_GENERATESVG_GENERATE_SVGSTRING_FAILED = 38202,
            LOCALGRAPHICSERVICE_GENERATESVG_SVGSTRING_EMPTY = 38203,
            LOCALGRAPHICSERVICE_SOURCE_FILE_NOT_FOUND = 38204,
            LOCALGRAPHICSERVICE_GENERATESVG_CAUSED_EXCEPTION = 38205,
            LOCALGRAPHICSERVICE_WRITEVEHICLEOUTPUT_EMPTY_SVG_CONTENT = 38206,
            LOCALGRAPHICSERVICE_GETMODELSPECIFICCRSFUELTYPESASYNC_CAUSED_EXCEPTION = 38207,
            LOCALGRAPHICSERVICE_GETDATABASEVERSIONASYNC_CAUSED_EXCEPTION = 38208,
            LOCALGRAPHICSERVICE_MPF_FILE_NOT_FOUND = 38209,
            LOCALGRAPHICSERVICE_EXTRACTMPFZFILE_CAUSED_EXCEPTION = 38210
        }
        #endregion

    }
}
