using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    /// <summary>
    /// Represents a license plate reply.
    /// </summary>
    public interface ILicensePlateReply : IVehicleReply
    {
        /// <summary>
        /// Gets or sets the license plate information.
        /// </summary>
        LicensePlateInfo LicensePlateInfo { get; set; }
    }
}
