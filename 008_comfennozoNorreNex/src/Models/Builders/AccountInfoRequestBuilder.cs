/*
 * Collects the fields of an Online Edition account-info request and passes itself to
 * OnlineEditionAccountInfo, whose constructor reads them back through the getters. The password is
 * stored as Base64 of its UTF-8 bytes and the ID code is stored trimmed. The license code is not
 * stored but derived from the ID code's length each time it is read. SetForAPI(true) clears the
 * session ID and a non-blank SetSessionID clears the API flag, so whichever of the two is called
 * last wins.
 */
using System;
using System.Text;

namespace com.fennozo.NorreNex.Models.Builders
{
    public class AccountInfoRequestBuilder : IAccountInfoRequestBuilder
    {
        private String _idCode;
        private String _password;
        private String _sessionID;
        private String _ipAddress;
        private bool _forAPI;

        public OnlineEditionRequest Build()
        {
            return new OnlineEditionAccountInfo(this);
        }

        public virtual bool GetForAPI()
        {
            return _forAPI;
        }

        public virtual string GetIPAddress()
        {
            return _ipAddress;
        }

        /// <summary>
        /// Picks eight characters at fixed zero-based positions. A 29-character code uses positions
        /// 1, 3, 6, 10, 14, 20, 24 and 28, and a 25-character code uses 1, 3, 5, 9, 12, 17, 20 and
        /// 24. An 8-character code is returned unchanged, and any other length throws. If
        /// SetIdentificationCode was never called, the Length check throws NullReferenceException.
        /// </summary>
        public virtual string GetLicenseCode()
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
                licenseCode.Append( _idCode.Substring(3, 1));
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

        public virtual string GetIdentificationCode()
        {
            return _idCode;
        }

        public virtual string GetPassword()
        {
            return _password;
        }

        public virtual string GetSessionID()
        {
            return _sessionID;
        }

        public virtual IAccountInfoRequestBuilder SetForAPI(bool forAPI)
        {
            _forAPI = forAPI;
            if(forAPI)
            {
                _sessionID = string.Empty;
            }
            return this;
        }

        public virtual IAccountInfoRequestBuilder SetIPAddress(string address)
        {
            _ipAddress = address;
            return this;
        }

        public virtual IAccountInfoRequestBuilder SetIdentificationCode(string id)
        {
            // Trimming here means surrounding spaces don't change which length branch
            // GetLicenseCode takes; a null id throws on Trim.
            _idCode = id.Trim();
            return this;
        }

        public virtual IAccountInfoRequestBuilder SetPassword(string password)
        {
            // UTF-8 encoding of a null password throws ArgumentNullException, so a password must
            // be supplied.
            _password = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));
            return this;
        }

        public virtual IAccountInfoRequestBuilder SetSessionID(string id)
        {
            _sessionID = id;
            if (!string.IsNullOrWhiteSpace(id))
            {
                _forAPI = false;
            }
            return this;
        }
    }
}
