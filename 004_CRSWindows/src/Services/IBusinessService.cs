/*
 * Base for business services, exposing a logger that may be null.
 */
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services
{
    public interface IBusinessService
    {
        ILogger? ALogger { get; }
    }
}
