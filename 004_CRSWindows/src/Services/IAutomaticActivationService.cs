/*
 * Activates from a licence code asynchronously and reports success as a bool.
 */
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services
{
    public interface IAutomaticActivationService
    {
        Task<bool> ExecuteAsync(string licenceCode, bool registerByVehicleRequest = false);
    }
}
