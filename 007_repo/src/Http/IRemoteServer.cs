/*
 * Describes a server by its address and the credentials used with it.
 */
namespace com.fennozo.DrasaZo.Http
{
    internal interface IRemoteServer
    {
        string Address { get; }

        IUserAuthentication Authentication { get; }
    }
}
