/*
 * Generic base for request-info builders that stores a registration info and request settings.
 * Both setters return the concrete builder for chaining, and Build is left to subclasses.
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public abstract class VehicleRequestInfoBuilder<TVehicleRequestInfo, TVehicleRequestInfoBuilder>
    where TVehicleRequestInfo : VehicleRequestInfo
    where TVehicleRequestInfoBuilder :  VehicleRequestInfoBuilder<TVehicleRequestInfo, TVehicleRequestInfoBuilder>
    {
        protected TVehicleRequestInfoBuilder _builderInstance;

        /// <summary>
        /// The private setters mean subclasses can read these values but can change them only
        /// through the public Set methods; both stay null until set.
        /// </summary>
        protected RegistrationInfo _vehicleRegistrationInfo { get; private set; }

        protected VehicleRequestSettings _vehicleRequestSettings { get; private set; }

        public VehicleRequestInfoBuilder()
        {
            _builderInstance = (TVehicleRequestInfoBuilder)this;
        }

        public virtual TVehicleRequestInfoBuilder SetVehicleRegistrationInfo(RegistrationInfo vehicleRegistrationInfo)
        {
            _vehicleRegistrationInfo = vehicleRegistrationInfo;

            return _builderInstance;
        }

        public virtual TVehicleRequestInfoBuilder SetVehicleRequestSettings(VehicleRequestSettings vehicleRequestSettings)
        {
            _vehicleRequestSettings = vehicleRequestSettings;
            return _builderInstance;
        }

        public abstract TVehicleRequestInfo Build();
    }
}
