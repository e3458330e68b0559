using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services
{
    public interface IStartupUriService
    {
        /// <summary>
        /// Called with URIs received over the IPC pipe after they pass validation.
        /// </summary>
        Task ProcessStartUpUriAsync(Uri startUpUri);
    }
}
