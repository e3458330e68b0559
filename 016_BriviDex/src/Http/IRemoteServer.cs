/*
 * Base address and optional credentials that the client builders pass to HTTP clients.
 */
namespace com.fennozo.BriviDex.Http
{
    internal interface IRemoteServer
    {
        string Address { get; }
        IUserAuthentication Authentication { get; }
    }
}
