/*
 * Concrete request-info builder whose Build hands the registration info and request settings held
 * by the generic base to a new LicensePlateVehicleRequestInfo.
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public class LicensePlateVehicleRequestInfoBuilder
    : VehicleRequestInfoBuilder<LicensePlateVehicleRequestInfo, LicensePlateVehicleRequestInfoBuilder>
    {
        public override LicensePlateVehicleRequestInfo Build()
        {
            return new LicensePlateVehicleRequestInfo(_vehicleRegistrationInfo, _vehicleRequestSettings);
        }
    }
}
