/*
 * Maps a GatewayType to its concrete factory and returns the gateway that factory builds; BASIC
 * uses the file-reading BasicGatewayFactory, and any other value throws NotImplementedException.
 */
using System;

namespace com.fennozo.Gateway
{
    public class GatewayFactory
    {
        public static ProxyGateway Build(GatewayType type)
        {
            IGatewayFactory gatewayFactory = null;
            switch (type)
            {
                case GatewayType.BASIC:
                    {
                        gatewayFactory = new BasicGatewayFactory();
                        break;
                    }
                default:
                    throw new NotImplementedException();
            }
            return gatewayFactory.Build();
        }
    }
}
