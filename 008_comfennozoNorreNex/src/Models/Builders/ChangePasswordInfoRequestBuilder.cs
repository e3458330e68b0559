/*
 * Collects the fields of an Online Edition password-change request and passes itself to
 * OnlineEditionChangePassword, which reads them back through the getters. The current, new and
 * confirm passwords are each stored as Base64 of their UTF-8 bytes. The license code is derived
 * from the trimmed ID code with the same length rules as AccountInfoRequestBuilder.
 */
using System;
using System.Text;

namespace com.fennozo.NorreNex.Models.Builders
{
    public class ChangePasswordInfoRequestBuilder : IChangePasswordInfoRequestBuilder
    {
        private String _idCode;
        private String _currentPassword;
        private String _newPassword;
        private String _confirmPassword;

        public OnlineEditionRequest Build()
        {
            return new OnlineEditionChangePassword(this);
        }

        public string GetConfirmPassword()
        {
            return _confirmPassword;
        }

        public string GetCurrentPassword()
        {
            return _currentPassword;
        }

        public string GetIdentificationCode()
        {
            return _idCode;
        }

        /// <summary>
        /// Returns eight characters chosen by length: positions 1, 3, 6, 10, 14, 20, 24 and 28 of a
        /// 29-character code, or 1, 3, 5, 9, 12, 17, 20 and 24 of a 25-character code. An
        /// 8-character code comes back unchanged, and any other length throws
        /// InvalidOperationException. A null ID code throws NullReferenceException at the Length
        /// check.
        /// </summary>
        public string GetLicenseCode()
        {
            StringBuilder licenseCode = new StringBuilder(8);

            if (_idCode.Length == 29)
            {
                licenseCode.Append(_idCode.Substring(1, 1));
                licenseCode.Append(_idCode.Substring(3, 1));
                licenseCode.Append(_idCode.Substring(6, 1));
                licenseCode.Append(_idCode.Substring(10, 1));
                licenseCode.Append(_idCode.Substring(14, 1));
                licenseCode.Append(_idCode.Substring(20, 1));
                licenseCode.Append(_idCode.Substring(24, 1));
                licenseCode.Append(_idCode.Substring(28, 1));
            }
            else if (_idCode.Length == 25)
            {
                licenseCode.Append(_idCode.Substring(1, 1));
                licenseCode.Append(_idCode.Substring(3, 1));
                licenseCode.Append(_idCode.Substring(5, 1));
                licenseCode.Append(_idCode.Substring(9, 1));
                licenseCode.Append(_idCode.Substring(12, 1));
                licenseCode.Append(_idCode.Substring(17, 1));
                licenseCode.Append(_idCode.Substring(20, 1));
                licenseCode.Append(_idCode.Substring(24, 1));
            }
            else if (_idCode.Length == 8)
                return _idCode;
            else
                throw new InvalidOperationException("Invalid length ID-code");

            return licenseCode.ToString();
        }

        public string GetNewPassword()
        {
            return _newPassword;
        }

        /// <summary>
        /// The confirm value is only encoded and stored; nothing here compares it with the new
        /// password.
        /// </summary>
        public IChangePasswordInfoRequestBuilder SetConfirmPassword(string password)
        {
            _confirmPassword = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));
            return this;
        }

        public IChangePasswordInfoRequestBuilder SetIdentificationCode(string id)
        {
            // A null id throws NullReferenceException from Trim.
            _idCode = id.Trim();
            return this;
        }

        public IChangePasswordInfoRequestBuilder SetNewPassword(string password)
        {
            _newPassword = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));
            return this;
        } 
        
        public IChangePasswordInfoRequestBuilder SetCurrentPassword(string password)
        {
            _currentPassword = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));
            return this;
        }
    }
}
