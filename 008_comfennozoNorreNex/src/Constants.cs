namespace com.fennozo.NorreNex
{
    public class Constants
    {
        /// <summary>
        /// Fixed texts for the exception types, as opposed to the service error texts further down.
        /// </summary>
        public const string MSG_BAD_REQUEST_EXCEPTION = "The server could not understand the request due to invalid syntax.";
        public const string MSG_AUTHORISATION_EXCEPTION = "Access is denied due to invalid credentials.";
        public const string MSG_NOT_AUTHORISED_EXCEPTION = "The server understood the request but refuses to authorize it.";
        public const string MSG_INTERNAL_SERVER_EXCEPTION = "The server encountered an unexpected condition that prevented it from fulfilling the request.";
        public const string MSG_DEFAULT_EXCEPTION = "An error has occurred on the server.";

        /// <summary>
        /// Default response namespace.
        /// </summary>
        public const string NS_SERVICE = "https://wws.service.example/webservices/";

        /// <summary>
        /// Docuemnt root element for Online Edition.
        /// </summary>
        public const string XMLROOT_ONLINEEDITION_REPLY = "OnlineEditionReply";
        
        /// <summary>
        /// Docuemnt root element for AppStore.
        /// </summary>
        public const string XMLROOT_APPSTORE_REPLY = "AppStoreReply";

        /// <summary>
        /// 2418	Password does not match with the current password
        /// </summary>
        public const int ERROR_PASSWORD_NO_MATCH_CURRENT_PASSWORD = 2418;

        /// <summary>
        /// 2419	NewPassword does not match with the confirm password
        /// </summary>
        public const int ERROR_NEW_PASSWORD_NO_MATCH_CONFIRM_PASSWORD = 2419;
        /// <summary>
        /// 2421	Account not found or inactive
        /// </summary>
        public const int ERROR_ACCOUNT_NOT_FOUND_INACTIVE = 2421;

        /// <summary>
        /// 2422	The password is recently used, please change another one.
        /// </summary>
        public const int ERROR_PASSWORD_RECENTLY_USED = 2422;

        /// <summary>
        /// 2423	New password does not meet the password policy requirement
        /// </summary>
        public const int ERROR_NEW_PASSWORD_NO_MEET_REQ = 2423;

        /// <summary>
        /// 2436	New password is equal to current password
        /// </summary>
        public const int ERROR_NEW_PASSWORD_MATCH_CURRENT_PASSWORD = 2436;

        /// <summary>
        /// 2437	CurrentPassword is not a Base64 string
        /// </summary>
        public const int ERROR_CURRENTPASSWORD_NOT_BASE64 = 2437;

        /// <summary>
        /// 2438	NewPassword is not a Base64 string
        /// </summary>
        public const int ERROR_NEWPASSWORD_NOT_BASE64 = 2438;

        /// <summary>
        /// 2439	ConfirmPassword is not a Base64 string
        /// </summary>
        public const int ERROR_CONFIRMPASSWORD_NOT_BASE64 = 2439;

        /// <summary>
        /// Each MSG_ERROR_SERVICE_n gives the text for the ERROR_ constant with the same number n,
        /// e.g. 2418 goes with ERROR_PASSWORD_NO_MATCH_CURRENT_PASSWORD.
        /// </summary>
        public const string MSG_ERROR_SERVICE_2418 = "The password does not match with the current password";
        public const string MSG_ERROR_SERVICE_2419 = "The new password does not match the confirm password";
        public const string MSG_ERROR_SERVICE_2421 = "Account not found or inactive";
        public const string MSG_ERROR_SERVICE_2422 = "The new password is recently used. Please choose a different one";
        public const string MSG_ERROR_SERVICE_2423 = "The password does not meet the password policy requirements";
        public const string MSG_ERROR_SERVICE_2436 = "The new password equals the current password";
        public const string MSG_ERROR_SERVICE_2437 = "The current password is not a Base-64 string";
        public const string MSG_ERROR_SERVICE_2438 = "The new password is not a Base-64 string";
        public const string MSG_ERROR_SERVICE_2439 = "The confirm password is not a Base-64 string";
        public const string MSG_ERROR_SERVICE_UNK = "An unknown error has occurred";
        public const string MSG_PASSWORD_CHANGE_FAILED = "Password change failed";


        /// <summary>
        /// Matches a colon followed by at least one digit, so "host:8080" matches on ":8080" and
        /// "host" alone does not match.
        /// </summary>
        public const string REGEX_ADDRESS_CONTAINS_PORT = @"((?::))(?:[0-9]+)";
        /// <summary>
        /// The address group is greedy, so the split is at the last colon that is followed by
        /// digits. For example, "a:b:80" gives address "a:b" and port "80". The port may be empty,
        /// so "host:" gives port "".
        /// </summary>
        public const string REGEX_ADDRESS_PORT = @"(?<address>.{1,}):(?<port>[0-9]{0,})";

    }
}
