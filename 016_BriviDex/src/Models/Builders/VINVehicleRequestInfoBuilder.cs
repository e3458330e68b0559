/*
 * Builds a VINVehicleRequestInfo from the registration info and request settings held by the
 * generic base builder.
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public class VINVehicleRequestInfoBuilder : VehicleRequestInfoBuilder<VINVehicleRequestInfo, VINVehicleRequestInfoBuilder>
    {
        public override VINVehicleRequestInfo Build()
            => new VINVehicleRequestInfo(_vehicleRegistrationInfo, _vehicleRequestSettings);
    }
}
