/*
 * Vehicle properties element with a single field, the weight in kilograms.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class VehicleProperties
    {
        /// <summary>
        /// Nullable, so a missing weight stays null instead of reading as 0.
        /// </summary>
        private uint? _weight;

        [DataMember(Name = "weight_in_kg")]
        [XmlElement(ElementName = "weight_in_kg")]
        public uint? WeightInKg
        {
            get { return _weight; }
            set { _weight = value; }
        }
    }
}
