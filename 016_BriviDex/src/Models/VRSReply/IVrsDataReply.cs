/*
 * Reply contract that exposes a results collection of VrsData items.
 */
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public interface IVrsDataReply
    {
         Results<VrsData> Results { get; set; }
    }
}
