/*
 * Generic base that stores the vehicle registration string for registration-info builders. Its
 * setter returns the concrete builder type, so subclass setters stay reachable in a chain.
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public abstract class VehicleRegistrationInfoBuilder<TVehicleRegistrationInfo, TVehicleRegistrationInfoBuilder> 
        where TVehicleRegistrationInfo : RegistrationInfo 
        where TVehicleRegistrationInfoBuilder : VehicleRegistrationInfoBuilder<TVehicleRegistrationInfo, TVehicleRegistrationInfoBuilder>
    {
        private readonly TVehicleRegistrationInfoBuilder _builderInstance;
        protected string _vehicleRegistration;

        public VehicleRegistrationInfoBuilder()
        {
            this._builderInstance = (TVehicleRegistrationInfoBuilder)this;
        }

        public TVehicleRegistrationInfoBuilder SetVehicleRegistration(string vehicleRegistration)
        {
            _vehicleRegistration = vehicleRegistration;
            // Returns the cached cast of this, typed as the subclass rather than the base type.
            return _builderInstance;
        }
        public abstract TVehicleRegistrationInfo Build();
    }
}
