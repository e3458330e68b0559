/*
 * Holds the string constants shared by the client and the models: request names, service URL
 * templates, XML namespaces, the element names that model attributes reference, server error
 * messages and two regular expressions for finding a port in an address. Request models read these
 * names through attribute arguments, so changing a value here changes the element or root names
 * they produce. Several reply models repeat the same element names as literals instead of
 * referencing these constants, so an edit here does not reach them.
 */
using System.Xml.Serialization;

namespace com.fennozo.BriviDex
{
    /// <summary>
    /// Every member is const, so each value is compiled into the code that references it rather
    /// than read from this class at run time.
    /// </summary>
    public class Constants
    {
        // Requests
        public const string REQUEST_LICENSE_PLATE = "licenseplaterequest";
        /// <summary>
        /// Casing is not uniform: the countries entry is mixed case while the other request names
        /// are lowercase.
        /// </summary>
        public const string REQUEST_VIN = "vincoderequest";
        public const string REQUEST_VRS_DATA = "vrsdatarequest";
        public const string REQUEST_VRD_DATA = "vrddatarequest";
        public const string REQUEST_AVAILABLE_COUNTRIES = "AvailableCountries";

        /// <summary>
        /// URL templates with a {0:G} placeholder for a composite format call; the direct form has
        /// no leading slash while the gateway form below starts with one.
        /// </summary>
        public const string SERVICE_URL_VRS = "VehicleRegistrationService/VehicleRegistrationService/{0:G}";
        public const string SERVICE_URL_VRS_GATEWAY = "/CRSProxyService/VehicleRegistrationService/{0:G}";
        /// <summary>
        /// Standard XML Schema instance namespace; the request document builders use the same URI
        /// as a literal when a type has no XmlRoot attribute.
        /// </summary>
        public const string XNAMESPACE_DEFAULT = "http://www.w3.org/2001/XMLSchema-instance";
        /// <summary>
        /// Namespace given to every XmlRoot on the request and reply models in this document.
        /// </summary>
        public const string XNAMESPACE = "http://schemas.fennozo.com/service";
        /// <summary>
        /// Element names used as XmlRoot and XmlElement arguments; XML names are case-sensitive, so
        /// the exact spelling and casing here are significant.
        /// </summary>
        public const string XE_LICENSE_PLATE_INFO = "license_plate_info";
        public const string XE_LICENSE_PLATE_REG = "license_plate_reg";
        public const string XE_REC_ID = "rec_id";
        public const string XE_DESC = "desc";
        public const string XE_VEHICLE_PROPERTIES = "vehicle_properties";
        public const string XE_VEHICLE_PROPERTIES_WEIGHT = "weight_in_kg";
        public const string XE_CRS_FILE_VERSION = "crs_file_version";
        public const string XE_CRS_FILE_NAME = "crs_file_name";
        public const string XE_STATUS_CODE = "status_code";
        public const string XE_STATUS_DESC = "status_desc";
        public const string XE_STATUS_CODE_EXT = "status_code_ext";
        public const string XE_STATUS_DESC_EXT = "status_desc_ext";
        public const string XE_USA_STATE = "usa_state";
        public const string XE_AUS_STATE = "aus_state";
            public const string XE_VIN_CODE_INFO = "vin_code_info";
        public const string XE_VIN_CODE_REG = "vin_code_reg";
        public const string XE_CRS_LANGUAGE = "crs_language";
        public const string XE_COUNTRY = "country";
        public const string XE_ID_CODE = "id_code";
        public const string XE_DATABASE_VERSION = "database_version";
        public const string XE_SOFTWARE_VERSION = "software_version";
        public const string XE_DEVICE = "device";
        public const string XE_OS_VERSION = "os_version";
        public const string XE_SETTINGS = "settings";
        public const string XE_CUSTOM_SETTINGS = "custom_settings";
        public const string XE_REQUEST_LICENSE_PLATE = "lp_request";
        public const string XE_REQUEST_VIN = "vc_request";
        public const string XE_LICENSE_PLATE_REPLY = "lp_reply";
        public const string XE_VIN_REPLY = "vc_reply";
        public const string XE_RESULT_INFO_CODE = "result_info_code";
        public const string XE_RESULT_INFO_DESC = "result_info_desc";
        public const string XE_REG_DESCRIPTION = "reg_description";
        public const string XE_REG_ID = "reg_id";
        public const string XE_CRS_QTY = "crs_qty";
        public const string XE_CRS_STATUS = "crs_status";
        public const string XE_CRS_RESULTS = "crs_results";
        public const string XE_RESULT_INFO_TABLE = "result_info_table";
        public const string XE_REQ_STATUS = "req_status";
        public const string XE_REG_QUANTITY = "reg_qty";
        public const string XE_VIN_CODE_RESULTS = "vin_code_results";
        public const string XE_CHE_LP_COLOUR = "che_lp_color";
        public const string XE_FIN_VEHICLE_TYPE = "fin_vehicle_type";

        /// <summary>
        /// Names for the VRS data request, whose vrs_request root holds a single vrs_request_info
        /// child with id_code and start_time.
        /// </summary>
        public const string XE_REQUEST_VRS_DATA = "vrs_request";
        public const string XE_VRS_DATA_INFO	= "vrs_request_info";
        public const string XE_START_TIME	= "start_time";
        public const string XE_VRS_DATA_REPLY	= "vrs_reply";
        /// <summary>
        /// Plain id, unlike the reg_id that identifies the registration in the VRD request.
        /// </summary>
        public const string XE_VRS_ID = "id";
	    public const string XE_VRS_REQUEST_DATE	= "request_date";
	    public const string XE_VRS_RESPONSE	= "vrs_response";
	    public const string XE_VRS_RESULTS	= "vrs_results";
	    public const string XE_VRS_DATA = "vrs_data";
	    public const string XE_VRS_RESPONSE_TYPE = "vrs_response_type";


        public const string XE_REQUEST_VRD_DATA = "vrd_request";
        public const string XE_VRD_DATA_INFO = "vrd_request_info";
        /// <summary>
        /// Same value as XE_REG_ID, so the VRD registration id is written as reg_id.
        /// </summary>
        public const string XE_VRD_ID = "reg_id";
        public const string XE_VRD_VERSION = "vrd_version";
        public const string XE_VRD_DATA_REPLY = "vrd_reply";
        public const string XE_VRD_RESPONSE_INFO = "vrd_info";
        public const string XE_VRD_RESULT = "vrd_result";
        public const string XAI_CRS_RESULT = "crs_result";
        public const string XAI_RESULT_INFO = "result_info";
        public const string XAI_VIN_CODE_RESULT = "vin_code_result";

        /// <summary>
        /// Fixed texts for server error outcomes, from a malformed request through refused
        /// credentials to an internal failure, plus a general fallback.
        /// </summary>
        public const string MSG_BAD_REQUEST_EXCEPTION = "The server could not understand the request due to invalid syntax.";
        public const string MSG_AUTHORISATION_EXCEPTION = "Access is denied due to invalid credentials.";
        public const string MSG_NOT_AUTHORISED_EXCEPTION = "The server understood the request but refuses to authorize it.";
        public const string MSG_INTERNAL_SERVER_EXCEPTION = "The server encountered an unexpected condition that prevented it from fulfilling the request.";
        public const string MSG_DEFAULT_EXCEPTION = "An error has occurred on the server.";
        /// <summary>
        /// Matches a colon followed by one or more digits anywhere in the string, so "host:8080"
        /// matches ":8080" while "host" and "host:" do not.
        /// </summary>
        public const string REGEX_ADDRESS_CONTAINS_PORT = "((?::))(?:[0-9]+)";
        /// <summary>
        /// The greedy address group takes everything up to the last colon that can be followed by
        /// digits, and the port group takes the digits after it, possibly none: "a:b:80" gives
        /// address "a:b" and port "80", and "host:" gives an empty port.
        /// </summary>
        public const string REGEX_ADDRESS_PORT = @"(?<address>.{1,}):(?<port>[0-9]{0,})";
    }
}
