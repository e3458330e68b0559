/*
 * Names the gateway kinds GatewayFactory.Build accepts; only BASIC exists.
 */
namespace com.fennozo.Gateway
{
    public enum GatewayType
    {
        BASIC
    }
}
