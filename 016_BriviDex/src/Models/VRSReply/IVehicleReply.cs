using System.Linq;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    /// <summary>
    /// Represents a reply from a vehicle.
    /// </summary>
    public interface IVehicleReply
    {
        /// <summary>
        /// Gets or sets the settings for the vehicle reply.
        /// </summary>
        Settings Settings { get; set; }
    }
}
