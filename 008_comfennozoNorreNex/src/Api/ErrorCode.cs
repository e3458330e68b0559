namespace com.fennozo.NorreNex.Api
{
    /// <summary>
    /// Error codes of the extranet service's change password reply.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// The numbers are defined in Constants; these members only name them, so a value must be
        /// changed there, not here.
        /// </summary>
        InvalidCurrentPassword = Constants.ERROR_PASSWORD_NO_MATCH_CURRENT_PASSWORD,
        NewConfirmPasswordMismatch = Constants.ERROR_NEW_PASSWORD_NO_MATCH_CONFIRM_PASSWORD,
        InactiveAccount = Constants.ERROR_ACCOUNT_NOT_FOUND_INACTIVE,
        NewPasswordRepeats = Constants.ERROR_PASSWORD_RECENTLY_USED,
        NewPasswordDoesNotMeetPolicy = Constants.ERROR_NEW_PASSWORD_NO_MEET_REQ,
        NewPasswordEqualsCurrentPassword = Constants.ERROR_NEW_PASSWORD_MATCH_CURRENT_PASSWORD,
        InvalidCurrentPasswordBase64 = Constants.ERROR_CURRENTPASSWORD_NOT_BASE64,
        InvalidNewPasswordBase64 = Constants.ERROR_NEWPASSWORD_NOT_BASE64,
        InvalidConfirmPasswordBase64 = Constants.ERROR_CONFIRMPASSWORD_NOT_BASE64
    }
}
