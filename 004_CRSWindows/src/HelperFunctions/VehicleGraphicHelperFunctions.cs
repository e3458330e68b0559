using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using CRS.Fennozo.Resources.Windows;
using CRS.SvgParser;
using com.fennozo.CRSGlobals.Constants.Enums;
using CRSBuildType = CRS.SvgParser.CRSBuildType;
using CRSLocale = com.fennozo.CRSGlobals.Constants.Enums.CRSLocale;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace com.fennozo.CRS.Windows.HelperFunctions;

/// <summary>
/// Wraps a single SvgEngineApi instance. Every call except allocate and dispose throws a
/// CRSException while no engine is allocated, and a non-zero engine result is treated as an error
/// code.
/// </summary>
public class VehicleGraphicHelperFunctions : GlobalHelperFunctions, IVehicleGraphicHelperFunctions {
    /// <summary>
    /// Values are the numeric codes passed to CRSException.Create, so changing one changes the
    /// reported error.
    /// </summary>
    private enum Errors {
        ALLOCATESVGENGINE_ALLOCATION_FAILED = 38401,
        DISPOSEVGENGINE_DISPOSE_FAILED = 38402,
        INITDEFAULTVALUES_INVALID_INPUT_PARAMETERS = 38403,
        INITDEFAULTVALUES_SVGENGINE_NULL = 38404,
        INITDEFAULTVALUES_CAUSED_EXCEPTION = 38405,
        PARSELANGUAGESPECIFICINTERFACESTRINGS_SVGENGINE_NULL = 38406,
        PARSELANGUAGESPECIFICINTERFACESTRINGS_CAUSED_EXCEPTION = 38407,
        READMULTIPLATFORMFILEASYNC_EMPTY_MPF_FILE = 38408,
        READMULTIPLATFORMFILEASYNC_SVGENGINE_NULL = 38409,
        READMULTIPLATFORMFILEASYNC_CAUSED_EXCEPTION = 38410,
        HASCRSPHOTOS_SVGENGINE_NULL = 38411,
        HASCRSPHOTOS_CAUSED_EXCEPTION = 38412,
        EXPORTCRSPHOTOFILEDATA_SVGENGINE_NULL = 38413,
        EXPORTCRSPHOTOFILEDATA_CAUSED_EXCEPTION = 38414,
        SETVEHICLEFILEINFO_SVGENGINE_NULL = 38415,
        SETVEHICLEFILEINFO_INVALID_INPUT_ARGUMENTS = 38416,
        SETVEHICLEFILEINFO_CAUSED_EXCEPTION = 38417,
        SETVEHICLEREGISTRATIONINFO_SVGENGINE_NULL = 38418,
        SETVEHICLEREGISTRATIONINFO_CAUSED_EXCEPTION = 38419,
        SETCRSFUELTYPE_EMPTY_FUELTYPE = 38420,
        SETCRSFUELTYPE_SVGENGINE_NULL = 38421,
        SETCRSFUELTYPE_CAUSED_EXCEPTION = 38422,
        EXPORTSVGBUFFER_CAUSED_EXCEPTION = 38423,
        GETLASTERROR_SVGENGINE_NULL = 38424,
        GETLASTERROR_CAUSED_EXCEPTION = 38425,
        EXPORTSVGBUFFER_SVGENGINE_NULL = 38426,
        SETSVGTEXTFACTORY_SVGENGINE_NULL = 38427,
        SETSVGTEXTFACTORY_CAUSED_EXCEPTION = 38428

    }

    /// <summary>
    /// Instance of the CRS.SvgParser.dll.
    /// Job/Task:
    /// Used to Parse the EVM SVG files (Pictograms and InfoCards) that can be retrieved Bach CRS Web server when downloading the CRS DataFiles (FileDownload).
    /// </summary>
    private SvgEngineApi? _svgEngine;

    /// <summary>
    /// Constructor of the Graphic HelperFunction Class
    /// </summary>
    /// <param name="logger"></param>
    public VehicleGraphicHelperFunctions(ILogger<VehicleGraphicHelperFunctions> logger) : base(logger) {
    }

    #region Interface implementation
    /// <summary>
    /// Calls the "SvgEngineApi" class constructor to intialize a new instance.
    /// Job/Task:
    /// Makes sure that the "SvgEngineApi" class constructor is called to get and SvgEngine instance for use.
    /// </summary>
    /// <returns></returns>
    public bool AllocateSvgEngine() {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::AllocateSvgEngine");
        bool result = false;

        // Reallocating disposes the previous engine first, so only one instance is held at a time.
        if ( _svgEngine is not null ) {
            _svgEngine.Dispose();
            _svgEngine = null;
        }

        try {
            _svgEngine = new SvgEngineApi();
            // The build type is set straight after construction, so every later engine call runs
            // with the CRS6 build type.
            _svgEngine.Set_BuildType( CRSBuildType.CRSBUILD_TYPE_CRS6 );
            result = true;
        }

        catch ( Exception exc ) {
            throw CRSException.Create( (int)Errors.ALLOCATESVGENGINE_ALLOCATION_FAILED, exc );
        }

        // Failures always throw, so a normal return is always true.
        return result;
    }

    /// <summary>
    /// Calls the 'Dispose()' method of the <see cref="SvgEngineApi"/> instance.
    /// Job/Task:
    /// Called when the "CRS.SvgParser.dll" methods are no longer needed/used within the CRS6, so that the resources used (taken up by the app) are released.
    /// </summary>
    /// <returns></returns>
    public bool DisposeSvgEngine() {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::DisposeSvgEngine");
        bool result = false;

        try {
            // Calling this with no engine allocated does nothing and still returns true.
            if( _svgEngine is not null ) {
                _svgEngine.Dispose();
                _svgEngine = null;
            }

            result = true;
        }
        catch( Exception exc ) {
            throw CRSException.Create( (int)Errors.DISPOSEVGENGINE_DISPOSE_FAILED, exc );
        }

        return result;
    }

    /// <summary>
    /// Calls the "Init_Default_Values(...)" method of the svg parser instance.
    /// Note:
    /// Must be called before parsing any SVG files to perform SVG parsing in correct language.
    /// </summary>
    public void InitDefaultValues( DBRegion dbRegion, CRSLocale crsLocale, CRSMode crsMode, string tempPath, string footerLogo, bool inlineImages ) {

        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::InitDefaultValues");
        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.INITDEFAULTVALUES_SVGENGINE_NULL, new NullReferenceException( nameof( _svgEngine ) ) );
        }
        // Each enum value must lie between 1 and its member count; for a six-member enum, 1 to 6
        // pass and 0 fails. tempPath must be non-blank, while footerLogo is not checked.
        if( ( ( (int)dbRegion > 0 ) && ( (int)dbRegion <= Enum.GetNames( typeof( DBRegion ) ).Length ) ) &&
            ( ( (int)crsLocale > 0 ) && ( (int)crsLocale <= Enum.GetNames( typeof( CRSLocale ) ).Length ) ) &&
            ( ( (int)crsMode > 0 ) && ( (int)crsMode <= Enum.GetNames( typeof( CRSMode ) ).Length ) ) && 
            ( !string.IsNullOrWhiteSpace( tempPath ) ) ) {

            try {
                // The six literal flags are the same on every call; only inlineImages comes from
                // the caller.
                int result = _svgEngine.Init_Default_Values( dbRegion,
                                                             crsLocale,
                                                             crsMode, 
                                                             tempPath,
                                                             footerLogo,
                                                             true, 
                                                             true, 
                                                             true,
                                                             true,
                                                             false,
                                                             false,
                                                             inlineImages );

                if( result != 0 ) {
                    throw CRSException.Create( result );
                }
            }
            catch( Exception ) {
                // This catch also receives the CRSException thrown for a non-zero result. Callers
                // therefore always see code 38405 with no inner exception.
                throw CRSException.Create( (int)Errors.INITDEFAULTVALUES_CAUSED_EXCEPTION );
            }
        }
        else {
            throw CRSException.Create( (int)Errors.INITDEFAULTVALUES_INVALID_INPUT_PARAMETERS );
        }
    }

    /// <summary>
    /// Calls the "Parse_Language_Specific_Interface_Strings(...)" method of the CRS.SvgParser.
    /// </summary>
    public void ParseLanguageSpecificInterfaceStrings() {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::ParseLanguageSpecificInterfaceStrings");
        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.PARSELANGUAGESPECIFICINTERFACESTRINGS_SVGENGINE_NULL, new NullReferenceException( nameof( _svgEngine ) ) );
        }
        try {
            //No debug output should be done as the resources will be translated (FEATURE 4563)
            int result = _svgEngine.Parse_Language_Specific_Interface_Strings( global::CRS.Fennozo.Resources.Windows.Resource.SVG_STD_COMP_TXT,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_OPT_COMP_TXT,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_SHOW_ROOF_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_HIDE_ROOF_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_SHOW_SIDE_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_HIDE_SIDE_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_SHOW_SEAT_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_HIDE_SEAT_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_SHOW_DEAC_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_HIDE_DEAC_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_SHOW_INFO_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_HIDE_INFO_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_SHOW_FIRE_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_HIDE_FIRE_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_SHOW_WATER_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_HIDE_WATER_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_SHOW_LGND_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_HIDE_LGND_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_SHOW_RECOVERY_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_BTN_HIDE_RECOVERY_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_HEADER_REG_NR_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_HEADER_FUELTYPE_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_HEADER_VIN_CAP,
                                                                               global::CRS.Fennozo.Resources.Windows.Resource.SVG_UI_HEADER_WEIGHT_CAP);
                if( result != 0 ) {
                    throw CRSException.Create( result );
                }
            }
            catch( Exception exc ) {
                // A non-zero result thrown above is rewrapped here as code 38407, with the
                // engine's code kept in the inner exception.
                throw CRSException.Create( (int)Errors.PARSELANGUAGESPECIFICINTERFACESTRINGS_CAUSED_EXCEPTION, exc ); 
            }
    }

    /// <summary>
    /// Calls the "Read_MP_File(...)" method of the "CRS.SvgParser.dll" instance.
    /// Job/Task: 
    /// Read from the multiplatform file converted out bytes from incoming json(by web api from the cloud), and then parsed to it MPF file specific properties.
    /// Data is used to parse into structure the SVG platform files to show.
    /// READMULTIPLATFORMFILEASYNC method is long running and should be run asynchronously in a Task
    /// </summary>
    public void ReadMultiPlatformFileAsync( string mpfFile ) {
        // Runs synchronously on the calling thread, so callers wanting it off that thread must
        // wrap it in a Task.
        ALogger.LogTrace( "Executing VehicleGraphicHelperFunctions::ReadMultiPlatformFileAsync" );
        if( string.IsNullOrWhiteSpace( mpfFile ) ) {
            throw CRSException.Create( (int)Errors.READMULTIPLATFORMFILEASYNC_EMPTY_MPF_FILE, new ArgumentNullException( nameof( mpfFile ) ) );
        }
        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.READMULTIPLATFORMFILEASYNC_SVGENGINE_NULL, new NullReferenceException( nameof( _svgEngine ) ) );
        }

        try {
            int result = _svgEngine.Read_MP_File( mpfFile, true );
            if( result != 0 ) {
                throw CRSException.Create( result );
            }
        }
        catch( Exception exc ) {
            throw CRSException.Create( (int)Errors.READMULTIPLATFORMFILEASYNC_CAUSED_EXCEPTION, exc );
        }
    }

    /// <summary>
    /// Calls the "Has_CRS_Photos()" method of the "CRS.SvgParser.dll" instance. Used in VehiclePhotodocumentationViewmodel.cs
    /// </summary>
    public bool HasCrsPhotos() {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::HasCrsPhotos");
        bool result = false;
        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.HASCRSPHOTOS_SVGENGINE_NULL, new NullReferenceException( nameof( _svgEngine ) ) );
        }
        try {
            result = _svgEngine.Has_CRS_Photos();
        }
        catch( Exception exc ) {
            throw CRSException.Create( (int)Errors.HASCRSPHOTOS_CAUSED_EXCEPTION, exc );
        }
        return result;
    }

    /// <summary>
    /// Calls the "Export_CRS_Photo_File_Data(...)" method of the "CRS.SvgParser.dll" instance. Used in VehiclePhotodocumentationViewmodel.cs
    /// </summary>
    /// <param name="exportPath">Exporting path defines the folder to which are the photos exported from Cloud service. If not path is not defined, exports the photo to the "CRSEVMTemp"- folder.</param>
    public void ExportCrsPhotoFileData( string exportPath = "" ) {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::ExportCrsPhotoFileData");
        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.EXPORTCRSPHOTOFILEDATA_SVGENGINE_NULL, new NullReferenceException( nameof( _svgEngine ) ) );
        }
        try {
            int result = _svgEngine.Export_CRS_Photo_File_Data( exportPath );
            if( result != 0 ) {
                throw CRSException.Create( result );
            }
        }
        catch( Exception exc ) {
            throw CRSException.Create( (int)Errors.EXPORTCRSPHOTOFILEDATA_CAUSED_EXCEPTION, exc );
        }
    }

    /// <summary>
    /// Calls the "Set_Vehicle_File_Info(...)" method of the "CRS.SvgParser.dll" instance. Is called when a CRS file is read (To store vital info (crs file nr, string used in buffer etc.)
    /// </summary>
    /// <param name="recId">The records id that is being parsed (Could be an id coming from the DB but when a manual parsing is to be carried out, 'NA' is sent instead)</param>
    /// <param name="crsFileNr">The CRS file nr (found within the CRS file that is read)</param>
    /// <param name="crsFileVersion"></param>
    /// <param name="dbVersion">The DB version used to parse the file</param>
    public void SetVehicleFileInfo( string recId, string crsFileNr, string crsFileVersion, string dbVersion ) {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::SetVehicleFileInfo");
        // All four values must be non-blank. The argument check comes before the engine check, so
        // bad input reports 38416 even when no engine exists.
        if( string.IsNullOrWhiteSpace( recId ) || 
            string.IsNullOrWhiteSpace( crsFileNr ) ||
            string.IsNullOrWhiteSpace( crsFileVersion ) ||
            string.IsNullOrWhiteSpace( dbVersion ) ) {

            throw CRSException.Create( (int)Errors.SETVEHICLEFILEINFO_INVALID_INPUT_ARGUMENTS, new ArgumentNullException() );
        }
        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.SETVEHICLEFILEINFO_SVGENGINE_NULL, new NullReferenceException( nameof( _svgEngine ) ) );
        }
        try {
            // This call returns no status, so only a thrown exception signals failure.
            _svgEngine.Set_Vehicle_File_Info( recId, 
                                              crsFileNr, 
                                              crsFileVersion, 
                                              dbVersion );
        }
        catch( Exception exc ) {
            throw CRSException.Create( (int)Errors.SETVEHICLEFILEINFO_CAUSED_EXCEPTION, exc );
        }
    }

    /// <summary>
    /// Calls the "Set_Vehicle_Registration_Info(...)" method of the CRS.SvgParser.
    /// Job/Task: Is called with information used to validate specific attributes of SVG graphical elements (that needs to be validated against specific info of a vehicle (Pictograms, InfoCards, PhotoDocuments).
    /// </summary>
    /// <param name="regNr"></param>
    /// <param name="fuelType"></param>
    /// <param name="weight"></param>
    /// <param name="upTodate"></param>
    public void SetVehicleRegistrationInfo( string regNr, string fuelType, string weight, bool upTodate = true ) {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::SetVehicleRegistrationInfo");
        // regNr, fuelType and weight are passed on unchecked; only the engine result decides
        // success.
        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.SETVEHICLEREGISTRATIONINFO_SVGENGINE_NULL, new NullReferenceException( nameof( _svgEngine ) ) );
        }
        try {
            int result = _svgEngine.Set_Vehicle_Registration_Info( regNr, fuelType, weight, upTodate );
            if( result != 0 ) {
                throw CRSException.Create( result );
            }
        }
        catch( Exception exc ) {
            throw CRSException.Create( (int)Errors.SETVEHICLEREGISTRATIONINFO_CAUSED_EXCEPTION, exc );
        }
    }

    /// <summary>
    /// Calls the "Set_Fuel_Type(...)" method of the CRS.SvgParser. 
    /// </summary>
    /// <param name="crsFT"></param>
    public void SetCrsFuelType( string crsFT) {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::SetCrsFuelType");
        if( string.IsNullOrWhiteSpace( crsFT ) ) {
            throw CRSException.Create( (int)Errors.SETCRSFUELTYPE_EMPTY_FUELTYPE, new ArgumentNullException( nameof( crsFT ) ) );
        }
        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.SETCRSFUELTYPE_SVGENGINE_NULL, new NullReferenceException( nameof( _svgEngine ) ) );
        }
        try {
            // This call returns no status, so only a thrown exception signals failure.
            _svgEngine.Set_Fuel_Type( crsFT );
        }
        catch( Exception exc ) {
            throw CRSException.Create( (int)Errors.SETCRSFUELTYPE_CAUSED_EXCEPTION, exc );
        }
    }

    /// <summary>
    /// Calls the "Export_SVG_Buffer(...)" method of the CRS.SvgParser.
    /// </summary>
    public string ExportSvgBuffer( double width, double height, string safetyComponents, string svgTitle, string svgDesc, bool isDarkMode, uint svgBuf = 1024 * 1024 * 4 ) {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::ExportSvgBuffer");
        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.EXPORTSVGBUFFER_SVGENGINE_NULL, new NullReferenceException( nameof( _svgEngine ) ) );
        }
        // The picture size always equals the requested image size.
        double imgWidth = width;
        double imgPicWidth = width;
        double imgHeight = height;
        double imgPicHeight = height;
        // A non-positive size returns an empty string without calling the engine, while an engine
        // failure returns null. Callers must handle both.
        if( ( imgWidth > 0 ) && ( imgHeight > 0 ) &&
            ( imgPicWidth > 0 ) && ( imgPicHeight > 0 ) &&
            ( svgBuf > 0 ) ) {
            try {
                // Dark mode is set on the shared engine and stays in effect for later calls.
                _svgEngine.Set_Use_Dark_Mode( isDarkMode );

                string buff = null;

                int result = _svgEngine.Export_SVG_Buffer( ref buff,
                                                           imgWidth,
                                                           imgHeight,
                                                           imgPicWidth,
                                                           imgPicHeight,
                                                           safetyComponents,
                                                           svgTitle,
                                                           svgDesc );
                if( result != 0 ) {
                    buff = null;    // Remains null if errors
                }
                return buff;
            }
            catch( Exception exc ) {
                throw CRSException.Create( (int)Errors.EXPORTSVGBUFFER_CAUSED_EXCEPTION, exc );
            }
        }
        else {
            return string.Empty;
        }
    }

    /// <summary>
    /// Calls the "Get_Last_Error()" method of the "CRS.SvgParser.dll" instance. 
    /// This always returns an error since the first error takes "priority" no matter if the error is the last/latest or not as only a single error is returned by the CRS.SvgParser.
    /// NOTE: has not been put in use due to some issues found when it was added that went directly to customers in the production environment.
    /// </summary>
    public int GetLastError() {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::GetLastError");
        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.GETLASTERROR_SVGENGINE_NULL );
        }

        try {
            return _svgEngine.Get_Last_Error();
        }
        catch( Exception exc ) {
            throw CRSException.Create( (int)Errors.GETLASTERROR_CAUSED_EXCEPTION, exc );
        }
    }

    /// <summary>
    /// Call to this method enables the possibility to change/override the default text factory of the "CRS.SvgParser.dll" (SVG parser)
    /// The custom texttheFactory (Fennozo specif) modifies the structure of the SVG to make multi-line, dynamic scalable and SVG specification 1.0 and 1.1 supported/validated.
    /// A few text related issues remain, which are discussed with the developers of the svg parser (CRS.SvgParser).
    /// NOTE: Initially this method is used to define custom text using SkiaSharp in order to render multi-lined text that can handle the display of the VRS result within the VehicleTabs
    /// </summary>
    public void SetSvgTextFactory( ISvgTextFactory svgTextFactory ) {
        ALogger.LogTrace("Executing VehicleGraphicHelperFunctions::SetSvgTextFactory");

        if( _svgEngine is null ) {
            throw CRSException.Create( (int)Errors.SETSVGTEXTFACTORY_SVGENGINE_NULL );
        }

        try {
            // The factory is passed on unchecked, including null.
            _svgEngine.Set_SVG_Text_Factory( svgTextFactory );
        }
        catch( Exception exc ) {
            throw CRSException.Create( (int)Errors.SETSVGTEXTFACTORY_CAUSED_EXCEPTION, exc );
        }
    }


    #endregion
}
