/*
 * Builds a VINRegistrationInfo from the vehicle registration value held by the generic base
 * builder.
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public class VINRegistrationInfoBuilder : VehicleRegistrationInfoBuilder<VINRegistrationInfo, VINRegistrationInfoBuilder>
    {
        public override VINRegistrationInfo Build()
            => new VINRegistrationInfo(_vehicleRegistration);
    }
}
