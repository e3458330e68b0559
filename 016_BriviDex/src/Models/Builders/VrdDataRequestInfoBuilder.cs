/*
 * Collects a VrdRequestInfo and a VehicleRequestSettings through chained setters, and the getters
 * hand them back. Neither setter checks for null.
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public class VrdDataRequestInfoBuilder
    {
        private VrdRequestInfo _vrdRequestInfo = null;
        private VehicleRequestSettings _vehicleRequestSettings = null;

        public VrdRequestInfo GetVrdRequestInfo()
            => _vrdRequestInfo;

        public VehicleRequestSettings GetVrdRequestSettings()
            => _vehicleRequestSettings;

        public VrdDataRequestInfoBuilder SetVrdRequestInfo(VrdRequestInfo vrdRequestInfo)
        {
            _vrdRequestInfo = vrdRequestInfo;
            return this;
        }

        public VrdDataRequestInfoBuilder SetVrdRequestSettings(VehicleRequestSettings vehicleRequestSettings)
        {
            _vehicleRequestSettings = vehicleRequestSettings;
            return this;
        }

        /// <summary>
        /// Hands this builder itself, rather than separate values, to the VrdDataRequestInfo
        /// constructor.
        /// </summary>
        public VrdDataRequestInfo Build()
            => new VrdDataRequestInfo(this);
    }
}
