/*
 * Collects a registration id and a VRD version through chained setters, then passes the builder
 * itself to the VrdRequestInfo constructor. Values that are never set stay null, and nothing is
 * checked here.
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public class VrdRequestInfoBuilder
    {
        private string _registrationId = null;
        private string _vrdVersion = null;

        public string GetRegistrationId()
            => _registrationId;

        public string GetVrdVersion()
            => _vrdVersion;

        public VrdRequestInfoBuilder SetRegistrationId(string registrationId)
        {
            _registrationId = registrationId;
            return this;
        }

        public VrdRequestInfoBuilder SetVrdVersion(string vrdVersion)
        {
            _vrdVersion = vrdVersion;
            return this;
        }

        public VrdRequestInfo Build()
            => new VrdRequestInfo(this);
    }
}
