/*
 * Contract for factories that return a configured ProxyGateway; GatewayFactory.Build picks the
 * implementation.
 */
namespace com.fennozo.Gateway
{
    public interface IGatewayFactory
    {
        public abstract ProxyGateway Build();
    }
}
