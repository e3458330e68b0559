/*
 * Base for classes that asynchronously turn an IRequestInfo into a VehicleRequestInfo; Errors
 * gives subclasses codes, starting at 48351, for a null request info.
 */
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.BriviDex.Models;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public abstract class AbstractCreateVehicleRequestInfo
    {
        public abstract Task<VehicleRequestInfo> CreateVehicleRequestInfoAsync(IRequestInfo requestInfo);

        protected enum Errors
        {
            LPCVREQI_REQUESTINFO_NULL = 48351,
            VINCVREQI_REQUESTINFO_NULL,
            LPCVREGI_REQUESTINFO_NULL,
            VINCVREGI_REQUESTINFO_NULL
        }
    }
}
