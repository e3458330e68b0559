using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    /// <summary>
    /// Represents a reply to a VIN (Vehicle Identification Number) request.
    /// </summary>
    public interface IVINReply : IVehicleReply
    {
        /// <summary>
        /// Gets or sets the VIN information.
        /// </summary>
        VINInfo VINInfo { get; set; }
    }
}
