/*
 * Builds the VehicleRequestInfo for a licence plate search in three steps. It fetches request
 * settings from the operation business service, builds a registration record shaped for the
 * plate's country, and joins both with LicensePlateVehicleRequestInfoBuilder. USA and Australia
 * add a state, Switzerland and Liechtenstein a plate colour, Finland a vehicle type, and every
 * other country only the registration number.
 */
using System;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.BriviDex.Models;
using com.fennozo.BriviDex.Models.Builders;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class ConcreteLicensePlateCreateVehicleRequestInfo : AbstractCreateVehicleRequestInfo
    {
        private readonly IVehicleRequestOperationBusinessService _vehicleRequestOperationBusinessService;

        public ConcreteLicensePlateCreateVehicleRequestInfo(IVehicleRequestOperationBusinessService vehicleRequestOperationBusinessService)
        {
            _vehicleRequestOperationBusinessService = vehicleRequestOperationBusinessService ?? throw new ArgumentNullException(nameof(vehicleRequestOperationBusinessService));
        }

        public async override Task<VehicleRequestInfo> CreateVehicleRequestInfoAsync(IRequestInfo requestInfo)
        {
            // A null request throws a CRSException with code 48351 before any service call.
            if (requestInfo == null) { throw CRSException.Create((int)Errors.LPCVREQI_REQUESTINFO_NULL, new ArgumentNullException(nameof(requestInfo))); }
            // Settings are awaited first, so a failure there stops before the registration record
            // is built.
            VehicleRequestSettings vehicleRequestSettings = await _vehicleRequestOperationBusinessService.CreateVehicleRequestSettingsAsync(requestInfo);
            RegistrationInfo registrationInfo = CreateLicensePlateVehicleRegistrationInfo(requestInfo);
            VehicleRequestInfo vehicleRequestInfo = new LicensePlateVehicleRequestInfoBuilder()
                                                        .SetVehicleRegistrationInfo(registrationInfo)
                                                        .SetVehicleRequestSettings(vehicleRequestSettings)
                                                        .Build();
            return vehicleRequestInfo;
        }

        private RegistrationInfo CreateLicensePlateVehicleRegistrationInfo(IRequestInfo requestInfo)
        {
            if (requestInfo == null) { throw CRSException.Create((int)Errors.LPCVREGI_REQUESTINFO_NULL, new ArgumentNullException(nameof(requestInfo))); }
            // The request must implement ILicensePlateVehicleRequestInfo; otherwise the as-cast
            // yields null and reading Country below throws NullReferenceException.
            ILicensePlateVehicleRequestInfo licensePlateVehicleInfo = requestInfo as ILicensePlateVehicleRequestInfo;
            RegistrationInfo registrationInfoVRS = null;
            // White is only a starting value; only the Switzerland and Liechtenstein branch
            // replaces it.
            CheColorCode CheColorCode = CheColorCode.WHITE;
            switch ((CRSCountry)licensePlateVehicleInfo.Country)
            {
                case CRSCountry.USA:
                    // A missing USA state passes null to the builder instead of failing here.
                    string sateAbbr = licensePlateVehicleInfo.StateUSA?.StateAbbreviation;
                    registrationInfoVRS = new LicensePlateRegistrationInfoBuilderUS()
                        .SetVehicleRegistration(licensePlateVehicleInfo.RegistrationNumber)
                        .SetUSAState(sateAbbr)
                        .Build();
                    break;
                case CRSCountry.Australia:
                    // Likewise, a missing Australian state passes null as the state code.
                    string stateAbbr = licensePlateVehicleInfo.StateAustralia?.StateCode;
                    registrationInfoVRS = new LicensePlateRegistrationInfoBuilderAus()
                        .SetVehicleRegistration(licensePlateVehicleInfo.RegistrationNumber)
                        .SetAustralianStateState(stateAbbr)
                        .Build();
                    break;
                case CRSCountry.Switzerland:
                case CRSCountry.Liechtenstein:
                    // Liechtenstein shares the Swiss branch, and the colour is sent as its numeric
                    // enum value.
                    CheColorCode = licensePlateVehicleInfo.LPColorChe;
                    registrationInfoVRS = new LicensePlateRegistrationInfoBuilderCH()
                        .SetVehicleRegistration(licensePlateVehicleInfo.RegistrationNumber)
                        .SetLicensePlateColour((int)CheColorCode)
                        .Build();
                    break;
                case CRSCountry.Finland:
                    // A Finnish request must carry a vehicle type: if vehicleTypeCodeFinland is
                    // null, vehicleTypeCode is null and .Value throws InvalidOperationException.
                    FinlandVehicleTypeCode? vehicleTypeCode = licensePlateVehicleInfo.vehicleTypeCodeFinland?.FinlandVehicleTypeCode;
                    registrationInfoVRS = new LicensePlateRegistrationInfoBuilderFIN()
                        .SetVehicleRegistration(licensePlateVehicleInfo.RegistrationNumber)
                        .SetVehicleType((int)vehicleTypeCode.Value)
                        .Build();
                    break;
                default:

                    // Every other country uses the generic builder with the registration number
                    // alone.
                    registrationInfoVRS = new LicensePlateRegistrationInfoBuilder()
                        .SetVehicleRegistration(licensePlateVehicleInfo.RegistrationNumber)
                        .Build();
                    break;
            }
            return registrationInfoVRS;
        }
    }
}
