/*
 * Credentials passed into the client setup.
 */
namespace com.fennozo.MineLix.Http
{
    public interface IUserAuthentication
    {
        string UserName { get; set; }
        string Password { get; set; }
    }
}
