/*
 * Adds credential storage to the gateway base: username and password sit in private fields, each
 * setter rejects null, empty or whitespace-only values with ArgumentNullException, and each getter
 * returns null until its setter succeeds.
 */
using System;

namespace com.fennozo.Gateway
{
    public class BasicGateway : ProxyGateway
    {
        private string _gatewayUsername;
        private string _gatewayPassword;

        public override string GetGatewayUsername()
        {
            return _gatewayUsername;
        }
        public override void SetGatewayUsername(string user)
        {
            if (string.IsNullOrWhiteSpace(user))
                throw new ArgumentNullException(nameof(user));

            _gatewayUsername = user;
        }

        public override string GetGatewayPassword()
        {
            return _gatewayPassword;
        }
        public override void SetGatewayPassword(string password)
        {
            if (string.IsNullOrWhiteSpace(password))
                throw new ArgumentNullException(nameof(password));

            _gatewayPassword = password;
        }
    }
}
