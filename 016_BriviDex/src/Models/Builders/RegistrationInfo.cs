/*
 * Five registration-info builders for licence plates: one plain, and four that each add a single
 * value for state, plate colour or vehicle type. All inherit the registration string and its
 * setter from VehicleRegistrationInfoBuilder. That setter returns the concrete builder, so it can
 * be chained before or after the extra setter, as in new
 * LicensePlateRegistrationInfoBuilderUS().SetVehicleRegistration(reg).SetUSAState(state).Build().
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public class LicensePlateRegistrationInfoBuilder : VehicleRegistrationInfoBuilder<LicensePlateRegistrationInfo, LicensePlateRegistrationInfoBuilder>
    {
        public override LicensePlateRegistrationInfo Build()
        {
            // The registration is null if SetVehicleRegistration was never called.
            return new LicensePlateRegistrationInfo(_vehicleRegistration);
        }
    }

    public class LicensePlateRegistrationInfoBuilderAus : VehicleRegistrationInfoBuilder<LicensePlateRegistrationInfoAus, LicensePlateRegistrationInfoBuilderAus>
    {
        /// <summary>
        /// Stays null until SetAustralianStateState is called.
        /// </summary>
        private string _australianState;

        public LicensePlateRegistrationInfoBuilderAus SetAustralianStateState(string state)
        {
            _australianState = state;
            return this;
        }

        public override LicensePlateRegistrationInfoAus Build()
        {
            // The extra value goes first and the registration second, the same order the other
            // country builders use.
            return new LicensePlateRegistrationInfoAus(_australianState, _vehicleRegistration);
        }
    }

    public class LicensePlateRegistrationInfoBuilderCH : VehicleRegistrationInfoBuilder<LicensePlateRegistrationInfoCH, LicensePlateRegistrationInfoBuilderCH>
    {
        /// <summary>
        /// An int field, so an unset colour is passed on as 0 rather than left out.
        /// </summary>
        private int _licensePlateColour;

        public LicensePlateRegistrationInfoBuilderCH SetLicensePlateColour(int colour)
        {
            _licensePlateColour = colour;
            return this;
        }

        public override LicensePlateRegistrationInfoCH Build()
        {
            return new LicensePlateRegistrationInfoCH(_licensePlateColour, _vehicleRegistration);
        }
    }

    public class LicensePlateRegistrationInfoBuilderFIN : VehicleRegistrationInfoBuilder<LicensePlateRegistrationInfoFIN, LicensePlateRegistrationInfoBuilderFIN>
    {
        /// <summary>
        /// Likewise defaults to 0 when SetVehicleType is not called.
        /// </summary>
        private int _vehicleType;

        public LicensePlateRegistrationInfoBuilderFIN SetVehicleType(int vehicleType)
        {
            _vehicleType = vehicleType;
            return this;
        }

        public override LicensePlateRegistrationInfoFIN Build()
        {
            return new LicensePlateRegistrationInfoFIN(_vehicleType, _vehicleRegistration);
        }
    }

    public class LicensePlateRegistrationInfoBuilderUS : VehicleRegistrationInfoBuilder<LicensePlateRegistrationInfoUS, LicensePlateRegistrationInfoBuilderUS>
    {
        /// <summary>
        /// Null until SetUSAState is called.
        /// </summary>
        private string _usaState;

        public LicensePlateRegistrationInfoBuilderUS SetUSAState(string state)
        {
            _usaState = state;
            return this;
        }

        public override LicensePlateRegistrationInfoUS Build()
        {
            return new LicensePlateRegistrationInfoUS(_usaState, _vehicleRegistration);
        }
    }
}
