/*
 * Reply contract that adds VRD data info to the common vehicle reply interface.
 */
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public interface IVrdDataReply : IVehicleReply
    {
         VrdDataInfo VrdDataInfo { get; set; }
    }
}
