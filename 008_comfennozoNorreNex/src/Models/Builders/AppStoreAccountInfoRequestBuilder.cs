/*
 * Builds an AppStoreAccountInfo from a user name and password; the setters reject nulls, and Build
 * Base64-encodes the UTF-8 bytes of the password.
 */
using System;

namespace com.fennozo.NorreNex.Models.Builders
{
    public class AppStoreAccountInfoRequestBuilder : ExtranetServiceRequestBuilder<AppStoreAccountInfo, AppStoreAccountInfoRequestBuilder>
    {
        private string _userName;
        private string _password;

        public AppStoreAccountInfoRequestBuilder SetUsername(string userName)
        {
            _userName = userName ?? throw new ArgumentNullException(nameof(userName));
            return this;
        }

        public AppStoreAccountInfoRequestBuilder SetPassword(string password)
        {
            _password = password ?? throw new ArgumentNullException(nameof(password));
            return this;
        }

        /// <summary>
        /// SetPassword must be called before Build, since encoding a still-null _password throws
        /// ArgumentNullException.
        /// </summary>
        public override AppStoreAccountInfo Build()
        {
            _password = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_password));

            return new AppStoreAccountInfo(_userName, _password);
        }
    }
}
