/*
 * App store authentication contract: one overload takes explicit credentials, and the other uses
 * the credentials held by the implementation's client.
 */
using System.Threading.Tasks;
using com.fennozo.NorreNex.Models;

namespace com.fennozo.NorreNex.Api
{
    public interface IAppStoreServiceApi
    {
        #region Public Methods

        Task<bool> AuthenticateAsync(string username, string password, AppStoreAccountInfo appStoreAccountInfo);

        Task<bool> AuthenticateAsync(AppStoreAccountInfo appStoreAccountInfo);

        #endregion Public Methods
    }
}
