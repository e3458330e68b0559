/*
 * Base gateway that stores only the address and rejects null, empty or whitespace input with
 * ArgumentNullException. All four credential accessors throw NotSupportedException unless a
 * subclass overrides them, as BasicGateway does for all four.
 */
using System;

namespace com.fennozo.Gateway
{
    public abstract class ProxyGateway : IGateway
    {
        private string _gatewayAddress;

        public virtual string GetGatewayAddress()
        {
            return _gatewayAddress;
        }

        public virtual void SetGatewayAddress(string gateway)
        {
            if (string.IsNullOrWhiteSpace(gateway))
                throw new ArgumentNullException(nameof(gateway));

            _gatewayAddress = gateway;
        }

        /// <summary>
        /// A subclass without credentials throws here, which callers can tell apart from an unset
        /// value returning null.
        /// </summary>
        public virtual string GetGatewayPassword()
        {
            throw new NotSupportedException();
        }

        public virtual void SetGatewayUsername(string user)
        {
            throw new NotSupportedException();
        }

        public virtual string GetGatewayUsername()
        {
            throw new NotSupportedException();
        }

        public virtual void SetGatewayPassword(string password)
        {
            throw new NotSupportedException();
        }
    }
}
