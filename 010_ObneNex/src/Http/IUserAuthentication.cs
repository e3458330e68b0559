/*
 * Credentials contract; only BasicUserAuthentication values lead to an Authorization header.
 */
namespace com.fennozo.ObneNex.Http
{
	public interface IUserAuthentication
	{
        string UserName { get; set; }
        string Password { get; set; }
    }
}
