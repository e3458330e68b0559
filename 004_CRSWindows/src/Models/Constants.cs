/*
 * Central store of fixed values shared across the Windows client: navigation message keys, brand
 * colours, image and resource paths, configuration keys, service display names, file-name parts
 * and sizes. Most members are const, which the compiler copies into every referencing assembly, so
 * changing one needs a rebuild of the code that uses it. The three logo paths are static fields
 * instead and are read at run time. Some groups line up by suffix, such as the logo paths and the
 * logo heights for OEM, ASS and AGA.
 */
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    ///   Contains all constants;
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Navigation values
        /// </summary>
        public const string CRS_SELECTION_DB = "crs_selection.sqlite";
        public const string REMOVALCODE_FILE = "removalcode.txt";
        /// <summary>
        /// Each key is a plain string, so two keys with equal text could not be told apart; keep
        /// every value distinct.
        /// </summary>
        public const string GO_BACK = "GoBack";
        public const string GO_TO_MAINMENU = "GoToMainMenu";
        public const string GO_TO_MANUAL_CAR_SELECTION = "GoToManualCarSelection";
        public const string GO_TO_MANUAL_TRUCK_SELECTION = "GoToManualTruckSelection";
        public const string GO_TO_MANUAL_BUS_SELECTION = "GoToManualBusSelection";
        public const string GO_TO_MANUAL_SPECIAL_VEHICLE_SELECTION = "GoToManualSpecialVehicleSelection";
        public const string GO_TO_MANUAL_MOTOR_SELECTION = "GoToManualMotorSelection";
        public const string GO_TO_MANUAL_ENERGY_STORAGE_SYSTEMS_SELECTION = "GoToManualEnergyStorageSystemsSelection";
        public const string GO_TO_MANUAL_CAMPER_SELECTION = "GoToManualCamperSelection";
        public const string GO_TO_MANUAL_AGRICULTURAL_VEHICLES_SELECTION = "GoToManualAgriculturalVehiclesSelection";
        public const string GO_TO_MANUAL_CONSTRUCTION_VEHICLES_SELECTION = "GoToManualConstructionVehiclesSelection";
        public const string GO_TO_MANUAL_VESSELS_SELECTION = "GoToManualVesselsSelection";
        public const string GO_TO_MANUAL_TRAILERS_SELECTION = "GoToManualTrailersSelection";
        public const string GO_TO_LICENCE_PLATE_SELECTION = "GoToLicencePlateSelection";
        public const string GO_TO_VINCODE_SELECTION = "GoToVINCodeSelection";
        public const string GO_TO_QRCODE_SELECTION = "GoToQRCodeSelection";
        public const string GO_TO_CRSID_SELECTION = "GoToCRSIDSelection";
        public const string GO_TO_OEMID_SELECTION = "GoToOEMIDSelection";
        public const string GO_TO_VEHICLE_FAVOURITES_SELECTION = "GoToVehicleFavouritesSelection";
        public const string GO_TO_DCRESULTS_SELECTION = "GoToDCResultsSelection";
        public const string GO_TO_SETTINGS = "GoToSettings";
        public const string GO_TO_CONTACT = "GoToContact";
        public const string GO_TO_MANAGEMENT = "GoToManagement";
        public const string GO_TO_MAIN_MENU_EDITOR = "GoToMainMenuEditor";
        public const string GO_TO_DOWNLOAD = "GoToDownload";
        public const string GO_TO_DOCUMENT_VIEWER = "GoToDocumentViewer";
        public const string GO_TO_VEHICLE_GRAPHIC = "GoToVehicleGraphics";
        public const string GO_TO_BARCODESCANNER = "GoToBarCodeScanner";
        public const string GO_TO_VINOCRESCANNER = "GoToVinOcrScanner";
        public const string GO_TO_VRS_RESULT = "GoToVrsResult";
        public const string GO_TO_UPDATE_MANAGEMENT = "GoToUpdateManagement";
        public const string GO_TO_DATA_INSTALL_OPTIONS = "GoToDataInstallOptions";
        public const string GO_TO_ACTIVATION_FAILURE = "GoToActivationFailure";
        public const string GO_TO_ACTIVATION_SUCCESSFUL = "GoToActivationSuccessful";
        public const string GO_TO_APPMODE_SELECTION = "GoToAppmodeSelection";
        public const string GO_TO_CONNECTION_STATE_SELECTION = "GoToConnectionStateSelection";
        public const string GO_TO_LICENCE_MANAGEMENT = "GoToLicenceManagement";
        public const string GO_TO_LICENCE_TYPE_SELECTION = "GoToLicencetypeSelection";
        public const string GO_TO_OFFLINE_RENEWAL_SINGLESEAT = "GoToOfflineRenewalSingleseat";
        public const string GO_TO_OFFLINE_SINGLESEAT_ACTIVATION = "GoToOfflineSingleseatActivation";
        public const string GO_TO_ONLINE_ACTIVATION = "GoToOnlineActivation";
        public const string GO_TO_RENEWAL_FAILURE = "GoToRenewalFailure";
        public const string GO_TO_RENEWAL_SUCCESSFUL = "GoToRenewalSuccessful";
        public const string GO_TO_UNSUBSCRIBE = "GoToUnsubscribe";
        public const string GO_TO_STARTUP = "GoToStartup";
        public const string GET_PREVIOUS_PAGE = "GetPreviousPage";
        public const string GO_TO_REGISTERED_DATA = "GoToRegisteredData";
        public const string GO_TO_UNSUBSCRIBE_FAILURE = "GoToUnsubscribeFailure";
        public const string GO_TO_OCR = "GoToOCR";
        /// <summary>
        /// These four break the GoTo pattern: two name an incoming plate or VIN and two name the
        /// page being shown, one pair each for plates and VINs.
        /// </summary>
        public const string NEW_LP_FROM_URL_RECEIVED = "NewLPFromURLReceived";
        public const string IS_ON_LICENCE_PLATE_PAGE = "IsOnLicencePlatePage";
        public const string NEW_VIN_FROM_URL_RECEIVED = "NewVINFromURLReceived";
        public const string IS_ON_VIN_PAGE = "IsOnVinPage";
        /// <summary>
        /// These are separate from GO_TO_LICENCE_PLATE_SELECTION and GO_TO_VINCODE_SELECTION, so a
        /// page opened from a URL can be told apart from one opened any other way.
        /// </summary>
        public const string GO_TO_LICENCE_PLATE_SELECTION_FROM_URL = "GoToLicencePlateSelectionFromURL";
        public const string GO_TO_VINCODE_SELECTION_FROM_URL = "GoToVINCodeSelectionFromURL";
        public const string GO_TO_SEARCH = "GoToSearch";
        public const string GO_TO_HANDOVER_OVERVIEW = "GoToHandoverOverview";
        public const string GO_TO_HANDOVER_FORM = "GoToHandoverForm";
        public const string GO_TO_HANDOVER_SUBMITTED_FORMS_OVERVIEW = "GoToHandoverSubmittedFormsOverview";
        public const string GO_TO_HANDOVER_SUBMITTED_FORM = "GoToHandoverSubmittedFrom";
        /// <summary>
        /// An action key rather than a page to open, listed with the navigation keys.
        /// </summary>
        public const string SAVE_HANDOVER_FORM_DRAFT = "SaveHandoverFormDraft";

        /// <summary>
        ///   Color constants.
        /// </summary>
        public const string FENNOZO_RED_COLOR = "#E30613";
        /// <summary>
        /// Colours are #RRGGBB hex text, not colour objects, and must be parsed before use; hex
        /// digits are case-insensitive, so the lowercase letter in the orange value parses the
        /// same.
        /// </summary>
        public const string FENNOZO_WHITE_COLOR = "#FFFFFF";
        public const string FENNOZO_BLUE_COLOR = "#0069B3";
        public const string FENNOZO_LIGHT_GRAY_COLOR = "#ECEDED";
        public const string FENNOZO_DARK_GRAY_COLOR = "#5F5F5F";
        public const string FENNOZO_GREEN_COLOR = "#52B64E";
        public const string FENNOZO_ORANGE_COLOR = "#ffC04D";
        /// <summary>
        ///   Images constants.
        /// </summary>
        public const string IMAGE_CAMERA = "/Images/camera.png";
        /// <summary>
        /// The leading slash roots these paths at the application's resource root rather than at
        /// the folder of the file that references them.
        /// </summary>
        public const string IMAGE_CAMERA_DEFECT = "/Images/camera_defect.png";

        /// <summary>
        ///   Images logo path.
        /// </summary>
        public static string LOGOIMAGESOURCE_OEM = "/Images/logo.png";
        /// <summary>
        /// These are static fields rather than const, so their values are read at run time and may
        /// be reassigned; each pairs with the LOGOIMAGEHEIGHT constant of the same suffix.
        /// </summary>
        public static string LOGOIMAGESOURCE_ASS = "/Images/logo_ass.png";
        public static string LOGOIMAGESOURCE_AGA = "/Images/logo_elmelia.png";
        /// <summary>
        /// release container name
        /// </summary>
        public const string AZURE_STORAGE_RELEASE_CONTAINER = "crs-windows-production";
        /// <summary>
        /// Base addresses end in a slash, which keeps their last path segment when a relative path
        /// is resolved against them with System.Uri.
        /// </summary>
        public const string AZURE_EDGE_SERVERS = "https://storage.rescue-vendor.example/";
        public const string AZURE_ENV = "https://prod.rescue-vendor.example/";
        /// <summary>
        /// Configuration
        /// </summary>
        public const string SUBSCRIPTION_SERVICE_CONFIG_KEY = "subservice_base_address";
        /// <summary>
        /// These are lookup keys, not addresses; each names a configuration entry whose value holds
        /// the actual base address.
        /// </summary>
        public const string API_SERVICE_CONFIG_KEY = "api_base_address";
        public const string VRS_SERVICE_CONFIG_KEY = "vrs_base_address";
        public const string UPDATE_SERVICE_CONFIG_KEY = "update_address";
        public const string CONFIG_BASE_ADDRESS_KEY = "config_base_address";
        public const string DOC_BASE_ADDRESS_KEY = "doc_base_address";
        public const string OCR_BASE_ADDRESS_KEY = "ocr_service_base_address";
        public const string VRS_BE_BASE_ADDRESS_KEY = "vrs_address_belgium";
        public const string VRS_USERNAME = "<VRS_USERNAME>";
        public const string VRS_PASSWORD = "<VRS_PASSWORD>";
        /// <summary>
        ///   System and network status
        /// </summary>
        public const string VRS_SERVICE_NAME = "VRS service";
        /// <summary>
        /// Plain labels; nothing in this class links them to the configuration keys above.
        /// </summary>
        public const string SUBSCRIPTION_SERVICE_NAME = "Subscription service";
        public const string UPDATE_SERVICE_NAME = "Update + KB service";
        public const string API_SERVICE_NAME = "API service";
        /// <summary>
        ///   Wi-fi icon status
        /// </summary>
        public const string WIFI_ICON_ONLINE = "/Images/Wifigroen20x20.png";
        /// <summary>
        /// Three states map to three icons: online, offline and unknown.
        /// </summary>
        public const string WIFI_ICON_OFFLINE = "/Images/Wifirood20x20.png";
        public const string WIFI_ICON_UNKNOWN = "/Images/Wifigeel20x20.png";
        /// <summary>
        ///   System tray icon
        /// </summary>
        public const string TRAY_ICON = "com.fennozo.CRS.Windows.icon.ico";

        /// <summary>
        /// Files
        /// </summary>
        public const string CRS_FOOTER_SVG_LOGO_RESOURCE = "com.fennozo.CRS.Windows.Images.crs_footer_logo.svg";

        /// <summary>
        /// Prefixes, not full names: each ends in an underscore so further text can follow.
        /// </summary>
        public const string RELEASE_PREFIX = "release_";
        public const string CRS_SELECTION_PREFIX = "crs_selection_";
        public const string UPDATE_LIST_PREFIX = "update_list_";
        public const string DATACONFIGFILENAME = "dataConfig.json";
        /// <summary>
        ///   Navigation page logo image height.
        /// </summary>
        public const double LOGOIMAGEHEIGHT_OEM = 100d;
        /// <summary>
        /// Heights are in WPF device-independent units of 1/96 inch; the ASS logo is drawn at 40
        /// while OEM and AGA use 100.
        /// </summary>
        public const double LOGOIMAGEHEIGHT_ASS = 40d;
        public const double LOGOIMAGEHEIGHT_AGA = 100d;

        /// <summary>
        /// Misc
        /// </summary>
        public const string MAINWINDOWTITLE = "Crash Recovery System";
        public const int MAX_UPDATE_DOWNLOAD = 3000;
        /// <summary>
        /// Binary sizes: 1048576 is 1024 × 1024 bytes, and 4194304 is 4 × 1048576.
        /// </summary>
        public const int BUFFER_1MB = 1048576;
        public const int BUFFER_4MB = 4194304;
        /// <summary>
        /// Windows Run key path, relative to a registry hive, whose values name programs Windows
        /// starts at logon; backslashes are doubled because this is a regular string, not a
        /// verbatim one.
        /// </summary>
        public const string REGISTRY_RUN = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
        public const string ABBR_CRS = "CRS";
        public const string DEBUG_APIADDRESS = "http://203.0.113.89/UpdateServiceAPI/api/";
        /// <summary>
        /// Anchored at both ends, so the whole text must be exactly 25 ASCII digits:
        /// 1234567890123456789012345 matches, while 24 digits, 26 digits or any letter or space
        /// fail.
        /// </summary>
        public const string REMOVALCODE_REGEX = "^[0-9]{25}$";
    }
}
