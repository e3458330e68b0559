/*
 * Reads the registration count from a licence plate reply. A null reply throws a CRSException with
 * code 48401. A reply that is not an ILicensePlateReply, or has no LicensePlateInfo, yields null;
 * otherwise RegistrationQuantity is returned as it stands.
 */
using System;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class ConcreteLicensePlateGetNumberOfRegistrations : AbstractGetNumberOfRegistrations
    {
        public override uint? GetNumberOfRegistrations(IVehicleReply vehicleReply)
        {
            if (vehicleReply == null) { throw CRSException.Create((int)Errors.LPGNOR_VEHICLEREPLY_NULL, new ArgumentNullException(nameof(vehicleReply))); }
            ILicensePlateReply licensePlateReply = vehicleReply as ILicensePlateReply;
            if (!(vehicleReply is ILicensePlateReply)) { return null; }
            LicensePlateInfo licensePlateInfo = licensePlateReply.LicensePlateInfo;
            if (licensePlateInfo == null) { return null; }
            else
            {
                return licensePlateInfo.RegistrationQuantity;
            }
        }
    }
}
