/*
 * Declares getter and setter pairs for a gateway's address, username and password; ProxyGateway
 * implements the address pair, and BasicGateway the credential pairs.
 */
namespace com.fennozo.Gateway
{
    public interface IGateway
    {
        public abstract string GetGatewayAddress();
        public abstract void SetGatewayAddress(string gateway);

        public abstract string GetGatewayUsername();
        public abstract void SetGatewayUsername(string user);
        public abstract string GetGatewayPassword();
        public abstract void SetGatewayPassword(string password);
    }
}
