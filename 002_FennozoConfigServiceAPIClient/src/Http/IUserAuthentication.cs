/*
 * Credentials contract; DefaultHttpClient uses it only for BasicUserAuthentication.
 */
namespace com.fennozo.CallaLin.Http
{
    public interface IUserAuthentication
    {
        string UserName { get; set; }
        string Password { get; set; }
    }
}
