/*
 * Online edition operations: each posts an OnlineEditionRequest with service credentials and
 * returns a typed reply. In ExtranetServiceApi, a service-level failure does not throw; it shows
 * up in that reply's Error field.
 */
using System.Threading.Tasks;
using com.fennozo.NorreNex.Models;
using com.fennozo.NorreNex.Models.Reply;
namespace com.fennozo.NorreNex.Api
{
    public interface IOnlineEditionServiceApi
    {
        Task<AuthenticationReply> AuthenticateAsync(string serviceUser, string servicePassword, OnlineEditionRequest accountInfo);
        Task<ChangePasswordReply> ChangePasswordAsync(string serviceUser, string servicePassword, OnlineEditionRequest changePasswordInfo);
        Task<PasswordInfoReply> RetrievePasswordInfoAsync(string username, string password, OnlineEditionRequest accountInfo);
    }
}
