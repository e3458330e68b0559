/*
 * Minimal vehicle request input: a numeric country code and a registration number.
 */
namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public interface IRequestInfo
    {
        int Country { get; }
        string RegistrationNumber { get; }
    }
}
