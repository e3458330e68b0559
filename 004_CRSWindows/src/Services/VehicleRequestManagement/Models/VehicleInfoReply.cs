/*
 * Carries the converted outcome of a vehicle lookup. Its derived flags and filters are recomputed
 * from the stored count and results each time they are read.
 */
using com.fennozo.BriviDex.Models.VRSReply;
using System.Collections.Generic;
using System.Linq;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class VehicleInfoReply
    {
        public bool RegistrationMatchesFound { get; set; }
        /// <summary>
        /// A null count gives false; for example, 2 registrations give true and 1 gives false.
        /// </summary>
        public bool MultipleRegistrationsFound
        {
            get
            {
                return NumberOfRegistrations.HasValue ? NumberOfRegistrations.Value > 1 : false;
            }
        }
        public Results<VehicleResult>? VehicleResults { get; set; }
        public uint? NumberOfRegistrations { get; set; }
        public RequestStatus RequestStatus { get; set; }
        /// <summary>
        /// True only when matches were found, exactly one registration is reported, at least one
        /// result exists and the first result's CRSQuantity is 0. For example, one registration
        /// whose first result has CRSQuantity 3 gives false.
        /// </summary>
        public bool NoCRSMatchesFound
        {
            get
            {
                return RegistrationMatchesFound && NumberOfRegistrations.HasValue && NumberOfRegistrations.Value == 1 && VehicleResults != null && VehicleResults.Count >= 1
                    ? VehicleResults[0].CRSQuantity == 0
                    : false;
            }
        }
        public bool? ShouldResendRequest { get; set; }
        public bool? IsServiceReachable { get; set; }
        public bool? IsOnlineServiceEnabled { get; set; }
        /// <summary>
        /// Keeps the results whose info table holds a ResultInfoCode equal to the string "24". A
        /// null VehicleResults yields an empty sequence rather than null.
        /// </summary>
        public IEnumerable<VehicleResult>? VehicleResultsWithAfterMarketGasInstallation => VehicleResults?.Where(vehicleResult => vehicleResult.ResultInfoTable.Any(resultInfo => resultInfo.ResultInfoCode == 24.ToString())) ?? Enumerable.Empty<VehicleResult>();
    }
}
