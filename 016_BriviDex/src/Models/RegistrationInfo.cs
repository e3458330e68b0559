using System.Xml.Linq;
using System.Xml.Serialization;
using com.fennozo.BriviDex.Models;
using com.fennozo.BriviDex.Models.Extensions;

namespace com.fennozo.BriviDex.Models
{
    /// <summary>
    /// Base class to represent the items specific to the registration being checked.
    /// </summary>
    public abstract class RegistrationInfo
    {
        /// <summary>
        /// The value is stored as given, with no null or format check.
        /// </summary>
        public RegistrationInfo(string vehicleRegistration)
        {
            _vehicleRegistration = vehicleRegistration;
        }

        /// <summary>
        /// XmlIgnore keeps the raw value out of the output. Subclasses expose it under their own
        /// element name.
        /// </summary>
        [XmlIgnore]
        protected string _vehicleRegistration { get; private set; }

        public XElement GenerateXElement()
        {
            return this.ToXElement();
        }
    }
}
