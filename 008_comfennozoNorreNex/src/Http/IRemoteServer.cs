/*
 * Describes a server by its address and optional credentials, for client builders.
 */
namespace com.fennozo.NorreNex.Http
{
    internal interface IRemoteServer
    {
        #region Public Properties

        string Address { get; }
        IUserAuthentication Authentication { get;  }
        #endregion Public Properties
    }
}
