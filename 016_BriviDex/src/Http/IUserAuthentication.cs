/*
 * User name and password that DefaultHttpClient turns into a Basic Authorization header.
 */
namespace com.fennozo.BriviDex.Http
{
    internal interface IUserAuthentication
    {
        string UserName { get; set; }
        string Password { get; set; }
    }
}
