/*
 * Client for the remote service's app store and online edition operations, layered over an
 * IHttpClient that it owns and disposes. Each public call turns its request object into an XML or
 * document string. It then hands the credentials and that string to PostAsync as properties u, p
 * and i of an anonymous object. PostAsync turns any non-success status into a ServiceException
 * through createExceptionAsync; otherwise it deserializes the XML body into the reply type.
 * ChangePasswordAsync adds readable error text, and RetrievePasswordInfoAsync reuses the online
 * edition AuthenticateAsync.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Xml.Serialization;
using System.Threading.Tasks;
using com.fennozo.NorreNex.Api.Exceptions;
using com.fennozo.NorreNex.Http;
using com.fennozo.NorreNex.Models;
using com.fennozo.NorreNex.Models.Reply;

namespace com.fennozo.NorreNex.Api
{
    internal class ExtranetServiceApi : IAppStoreServiceApi, IDisposable, IOnlineEditionServiceApi
    {
        #region Private Fields

        /// <summary>
        /// Injected transport, owned by this instance, since Dispose disposes it.
        /// </summary>
        private readonly IHttpClient _httpClient;

        /// <summary>
        /// Set by the first Dispose call, so later calls do nothing.
        /// </summary>
        private bool disposedValue;

        #endregion Private Fields

        #region Public Methods

        public async Task<bool> AuthenticateAsync(string username, string password, AppStoreAccountInfo appStoreAccountInfo)
        {
            return await InternalAuthenticateAsync(username, password, appStoreAccountInfo);
        }

        /// <summary>
        /// Takes the credentials from the client's UserAuthentication, so the client must have been
        /// built with one. The blank checks in InternalAuthenticateAsync still apply to these
        /// values.
        /// </summary>
        public async Task<bool> AuthenticateAsync(AppStoreAccountInfo appStoreAccountInfo)
        {

            string username = _httpClient.UserAuthentication.UserName;
            string password = _httpClient.UserAuthentication.Password;
            return await InternalAuthenticateAsync(username, password, appStoreAccountInfo);
        }

        #endregion Public Methods
        /// <summary>
        /// Rejects blank credentials and a null account before any request is sent, then posts to
        /// the app store path relative to the client's base address. Returns true only when the
        /// reply has an Error value of exactly 0; a missing Error or any other value gives false.
        /// HTTP failures do not return false but surface as a ServiceException from PostAsync.
        /// </summary>
        private async Task<bool> InternalAuthenticateAsync(string username, string password, AppStoreAccountInfo appStoreAccountInfo)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentNullException(nameof(username));
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            if (appStoreAccountInfo == null)
            {
                throw new ArgumentNullException(nameof(appStoreAccountInfo));
            }
            string requestString = appStoreAccountInfo.GenerateXml();
            AppStoreReply appStoreReply = await PostAsync<AppStoreReply>("AppStoreService.asmx/Authenticate", new { u = username, p = password, i = requestString });
            if (appStoreReply.Error.HasValue)
            {
                return appStoreReply.Error.Value==0;

            }
            return false;
        }
        #region Internal Constructors

        /// <summary>
        /// Takes ownership of the client; a null client ends in ArgumentNullException.
        /// </summary>
        internal ExtranetServiceApi(IHttpClient client)
        {
            _httpClient = client;
            if (client == null)
            {
                throw new ArgumentNullException("httpClient");
            }
        }

        #endregion Internal Constructors

        #region Protected Methods

        /// <summary>
        /// Dispose pattern: only an explicit Dispose call (disposing true) releases the client.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _httpClient?.Dispose();
                }

                disposedValue = true;
            }
        }

        #endregion Protected Methods

        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion Public Methods

        /// <summary>
        /// Posts value under the relative operation path. A non-success status never reaches
        /// deserialization, because the mapped exception is thrown instead. On success, the body is
        /// read as a string, re-encoded as UTF-8 bytes and read by XmlSerializer for T, which
        /// throws InvalidOperationException when the XML does not match T.
        /// </summary>
        private async Task<T> PostAsync<T>(string operation, object value) where T : class
        {
            string content = string.Empty;
            using (var response = await _httpClient.PostAsync<object>(operation, value))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw await createExceptionAsync(response);
                }

                content = await response.Content.ReadAsStringAsync();
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return serializer.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(content))) as T;
            }
        }

        /// <summary>
        /// Maps the status code to an exception type and attaches the request URI and body for
        /// diagnosis. 400 and 500 get their own subclasses, whose constructors set the code. Any
        /// other status, such as 404, becomes a plain ServiceException with HttpStatusCode set to
        /// that number.
        /// </summary>
        private async Task<Exception> createExceptionAsync(HttpResponseMessage responseMessage)
        {
            ServiceException exception = null;
            string requestUrl = string.Empty;
            string content = string.Empty;

            int status = (int)responseMessage.StatusCode;

            requestUrl = responseMessage.RequestMessage.RequestUri.ToString();
            content = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (status)
            {
                case 400:
                    exception = ServiceException.Create<BadRequestException>("The server could not understand the request due to invalid syntax.", requestUrl, content);
                    break;

                case 500:
                    exception = ServiceException.Create<InternalServerException>("The server encountered an unexpected condition that prevented it from fulfilling the request.", requestUrl, content);
                    break;

                default:

                    exception = new ServiceException("An error has occurred on the server.")
                    {
                        RequestUrl = requestUrl,
                        HttpStatusCode = status,
                        ResponseContent = content
                    };

                    break;
            }

            return exception;
        }

		/// <summary>
		/// Unlike the app store overload, this one checks no arguments and returns the deserialized
		/// reply as is, leaving the caller to inspect its Error. The request document is turned
		/// into a string with ToString before posting.
		/// </summary>
		public async Task<AuthenticationReply> AuthenticateAsync(string username, string password, OnlineEditionRequest accountInfo)
		{
            var requestString = accountInfo.GenerateRequestDocument().ToString();
            return await PostAsync<AuthenticationReply>("Authenticate", new { u = username, p = password, i = requestString }).ConfigureAwait(false);
		}

        /// <summary>
        /// Whenever the reply carries an Error value, Result is replaced with a failure text and
        /// ErrorDescription is picked by casting the number to ErrorCode. Numbers that match no
        /// listed member get the generic text. A reply without Error is returned untouched.
        /// </summary>
        public async  Task<ChangePasswordReply> ChangePasswordAsync(string username, string password, OnlineEditionRequest changePasswordInfo)
        {
            var requestString = changePasswordInfo.GenerateRequestDocument().ToString();
            var changePasswordReply = await PostAsync<ChangePasswordReply>("ChangePassword", new { u = username, p = password, i = requestString }).ConfigureAwait(false);
            if (changePasswordReply.Error.HasValue)
            {
                changePasswordReply.Result = "Password change failed";
                if (changePasswordReply.Error.HasValue)
                {
                    switch ((ErrorCode)changePasswordReply.Error.GetValueOrDefault())
                    {
                        case ErrorCode.InvalidCurrentPassword:
                            changePasswordReply.ErrorDescription = "The password does not match with the current password";
                            break;
                        case ErrorCode.NewConfirmPasswordMismatch:
                            changePasswordReply.ErrorDescription = "The new password does not match the confirm password";
                            break;
                        case ErrorCode.InactiveAccount:
                            changePasswordReply.ErrorDescription = "Account not found or inactive";
                            break;
                        case ErrorCode.NewPasswordRepeats:
                            changePasswordReply.ErrorDescription = "The new password is recently used. Please choose a different one";
                            break;
                        case ErrorCode.NewPasswordDoesNotMeetPolicy:
                            changePasswordReply.ErrorDescription = "The password does not meet the password policy requirements";
                            break;
                        case ErrorCode.NewPasswordEqualsCurrentPassword:
                            changePasswordReply.ErrorDescription = "The new password equals the current password";
                            break;
                        case ErrorCode.InvalidCurrentPasswordBase64:
                            changePasswordReply.ErrorDescription = "The current password is not a Base-64 string";
                            break;
                        case ErrorCode.InvalidNewPasswordBase64:
                            changePasswordReply.ErrorDescription = "The new password is not a Base-64 string";
                            break;
                        case ErrorCode.InvalidConfirmPasswordBase64:
                            changePasswordReply.ErrorDescription = "The confirm password is not a Base-64 string";
                            break;
                        default:
                            changePasswordReply.ErrorDescription = "An unknown error has occurred";
                            break; ;
                    }
                }
            }
            return changePasswordReply;
        }

        /// <summary>
        /// Authenticates with the same arguments and copies only Error and the account's
        /// PasswordInfo into a new reply. Without an Account, PasswordInfo stays null. If
        /// authentication yields null, an empty PasswordInfoReply is returned. HTTP failures
        /// propagate from AuthenticateAsync.
        /// </summary>
        public async Task<PasswordInfoReply> RetrievePasswordInfoAsync(string username, string password, OnlineEditionRequest accountInfo)
        {
            PasswordInfoReply passwordInfoReply = new PasswordInfoReply();
            AuthenticationReply authenticationReply = await AuthenticateAsync(username, password, accountInfo);
            if (authenticationReply != null)
            {
                passwordInfoReply.Error = authenticationReply.Error;
                passwordInfoReply.PasswordInfo = authenticationReply?.Account?.PasswordInfo;
            }
            return passwordInfoReply;
        }
    }

}
