/*
 * Password-change request that copies the license code and the three Base64-encoded passwords from
 * the builder's getters during construction. The license code is derived inside the constructor,
 * so an ID code of an unsupported length makes construction throw InvalidOperationException.
 */
using com.fennozo.NorreNex.Models.Builders;

namespace com.fennozo.NorreNex.Models
{
    public class OnlineEditionChangePassword : OnlineEditionRequest
    {

        public string LicenseCode { get; set; }

        /// <summary>
        /// Base-64
        /// </summary>
        public string CurrentPassword { get; set; }

        /// <summary>
        /// Base-64
        /// </summary>
        public string NewPassword { get; set; }

        /// <summary>
        /// Base-64
        /// </summary>
        public string ConfirmNewPassword { get; set; }

        public OnlineEditionChangePassword(IChangePasswordInfoRequestBuilder builder)
        {
            this.LicenseCode = builder.GetLicenseCode();
            this.CurrentPassword = builder.GetCurrentPassword();
            this.NewPassword = builder.GetNewPassword();
            this.ConfirmNewPassword = builder.GetConfirmPassword();
        }
    }
}
