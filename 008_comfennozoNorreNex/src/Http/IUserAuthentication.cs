/*
 * Mutable user name and password pair, used by the HTTP clients.
 */
namespace com.fennozo.NorreNex.Http
{
    public interface IUserAuthentication
    {
        string UserName { get; set; }
        string Password { get; set; }
    }
}
