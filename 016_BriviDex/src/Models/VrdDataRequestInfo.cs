/*
 * Builds the VRD data request document: a vrd_request root in the service namespace containing the
 * VRD request info element and then the settings element. The constructor takes both parts from a
 * builder, and GenerateXml returns the document as text. The assembly follows the same steps as
 * VehicleRequestInfo but reads its parts from the two public properties.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml.Linq;
using com.fennozo.BriviDex.Models.Extensions;
using com.fennozo.BriviDex.Models.Builders;

namespace com.fennozo.BriviDex.Models
{
    [XmlRoot(Constants.XE_REQUEST_VRD_DATA, Namespace = Constants.XNAMESPACE)]
    public class VrdDataRequestInfo
    {
        /// <summary>
        /// Both parts are publicly settable, so either can be replaced after construction; a null
        /// value makes GenerateVrdDataRequestDocument throw NullReferenceException.
        /// </summary>
        public VrdRequestInfo vrdRequestInfo { get; set; }
        public VehicleRequestSettings vrdSettings { get; set; }

        /// <summary>
        /// Reads both parts once, so later changes inside the builder do not reach this object.
        /// </summary>
        public VrdDataRequestInfo(VrdDataRequestInfoBuilder vrdDataRequestInfoBuilder)
        {
            this.vrdRequestInfo = vrdDataRequestInfoBuilder.GetVrdRequestInfo();
            this.vrdSettings = vrdDataRequestInfoBuilder.GetVrdRequestSettings();
        }
        public string GenerateXml()
        {
            // The string has no XML declaration, because XDocument.ToString leaves it out.
            return GenerateVrdDataRequestDocument().ToString();
        }
        
        protected internal XDocument GenerateVrdDataRequestDocument()
        {
            XDocument subDocument = null;
            XElement tEle = null;
            XElement rEle = null;
            XElement sEle = null;

            XmlRootAttribute attr = null;
            XNamespace xNS = null;

            Type type;
            string rootName = string.Empty;
            
            subDocument = new XDocument(
                new XDeclaration("1.0", "UTF-8", "yes"));

            // The root name comes from this type's XmlRoot, giving vrd_request in the service
            // namespace.
            type = this.GetType();
            attr = type.GetCustomAttribute(typeof(XmlRootAttribute)) as XmlRootAttribute;
            if (attr != null)
            {
                rootName = attr.ElementName;
                xNS = attr.Namespace;
            }
            else
            {
                rootName = type.Name;
                xNS = "http://www.w3.org/2001/XMLSchema-instance";
            }
            rEle = new XElement(xNS + rootName);
            if (rEle != null)
            {
                subDocument.Add(rEle);
            }          

            // The info element goes first and the settings second, matching the child order of the
            // other request documents.
            tEle = vrdRequestInfo.GenerateXElement();
            if (tEle != null)
            {
                rEle.Add(tEle);
            }
            sEle = this.vrdSettings.GenerateXElement();
            if (sEle != null)
            {
                rEle.Add(sEle);
            }
            return subDocument;
        }
    }
}
