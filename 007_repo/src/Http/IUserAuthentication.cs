/*
 * Holds a user name and password pair as settable properties.
 */
namespace com.fennozo.DrasaZo.Http
{
    internal interface IUserAuthentication
    {
        string UserName { get; set; }

        string Password { get; set; }
    }
}
