/*
 * Holds the inputs for a VIN lookup: a numeric country and the value in RegistrationNumber, which
 * the VIN builder uses as the registration.
 */
namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class VINRequestInfo : IRequestInfo
    {
        public int Country { get; set; }
        public string? RegistrationNumber { get; set; }
    }
}
