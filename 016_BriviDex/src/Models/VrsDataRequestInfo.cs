/*
 * Builds the VRS data request document: a vrs_request root containing only the VRS request info
 * element. Unlike the plate, VIN and VRD requests, it has no settings element. The constructor
 * builds that info from the builder's client license and start time.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.fennozo.BriviDex.Models.Extensions;
using com.fennozo.BriviDex.Models.Builders;

namespace com.fennozo.BriviDex.Models
{
    [XmlRoot(Constants.XE_REQUEST_VRS_DATA, Namespace = Constants.XNAMESPACE)]
    public class VrsDataRequestInfo
    {
        public VrsRequestInfo vrsRequestInfo { get; set; }
        public VrsDataRequestInfo(VrsDataRequestInfoBuilder vrsDataRequestInfoBuilder)
        {
            // The start time is turned into text here, inside VrsRequestInfo, so the date value
            // itself is not kept.
            this.vrsRequestInfo = new VrsRequestInfo(vrsDataRequestInfoBuilder.GetClientLicense(), 
                                                        vrsDataRequestInfoBuilder.GetStartTime());
        }

        public string GenerateXml()
        {
            return GenerateVrsDataRequestDocument().ToString();
        }

        /// <summary>
        /// The same root-naming steps as the other request documents, resolving to vrs_request from
        /// the XmlRoot above.
        /// </summary>
        protected internal XDocument GenerateVrsDataRequestDocument()
        {
            XDocument subDocument = null;
            XElement tEle = null;
            XElement rEle = null;

            XmlRootAttribute attr = null;
            XNamespace xNS = null;

            Type type;
            string rootName = string.Empty;

            subDocument = new XDocument(
                new XDeclaration("1.0", "UTF-8", "yes"));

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

            // vrsRequestInfo is publicly settable, so a null value assigned after construction
            // throws NullReferenceException here.
            tEle = vrsRequestInfo.GenerateXElement();
            if (tEle != null)
            {
                rEle.Add(tEle);
            }
            
            return subDocument;
        }
    }
}
