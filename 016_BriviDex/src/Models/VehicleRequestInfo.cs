/*
 * Builds the XML body of a plate or VIN request: a root element named by the concrete type's
 * XmlRoot, holding the registration info element followed by the settings element. Derived classes
 * only choose the root name, while the registration and settings objects each produce their own
 * child element. GenerateXml returns that document as a string.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.fennozo.BriviDex.Models.Extensions;

namespace com.fennozo.BriviDex.Models
{
    /// <summary>
    /// Main base class used for the representation of a request.
    /// 
    /// Please construct a Request using the derived classes.
    /// </summary>
    public abstract class VehicleRequestInfo
    {
        /// <summary>
        /// Set by the constructor without a null check; the property setters below ignore null, so
        /// once a value is held it can be replaced but never cleared.
        /// </summary>
        private RegistrationInfo _vehicleRegistrationInfo;
        private VehicleRequestSettings _vehicleRequestSettings;

        public VehicleRequestInfo(RegistrationInfo vehicleRegistrationInfo,
            VehicleRequestSettings vehicleRequestSettings)
        {
            _vehicleRegistrationInfo = vehicleRegistrationInfo;
            _vehicleRequestSettings = vehicleRequestSettings;
        }

        public RegistrationInfo VehicleRegistrationInfo
        {
            get => _vehicleRegistrationInfo;
            internal set 
            { 
                // A null value is silently ignored, leaving the current registration info in
                // place.
                if(value != null)
                {
                    _vehicleRegistrationInfo = value; 
                }  
            }
        }

        public VehicleRequestSettings VehicleRequestSettings
        {
            get => _vehicleRequestSettings;
            set 
            { 
                if(value != null)
                {
                    _vehicleRequestSettings = value; 
                }                
            }
        }

        public virtual string GenerateXml()
        {
            // XDocument.ToString leaves out the XDeclaration added below, so the returned string
            // starts at the root element.
            return GenerateVehicleRequestDocument().ToString();
        }
		
        protected internal virtual XDocument GenerateVehicleRequestDocument()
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

            // Uses the runtime type, so a LicensePlateVehicleRequestInfo gets the root lp_request
            // and a VINVehicleRequestInfo gets vc_request, both in the service namespace.
            type = this.GetType();
            attr = type.GetCustomAttribute(typeof(XmlRootAttribute)) as XmlRootAttribute;
            if(attr != null)
            {
                rootName = attr.ElementName;
                xNS = attr.Namespace;
            }
            else
            {
                // Fallback when the type has no XmlRoot: the class name becomes the local name, in
                // the XML Schema instance namespace.
                rootName = type.Name;
                xNS = "http://www.w3.org/2001/XMLSchema-instance";
            }
            rEle = new XElement(xNS +rootName);
            if(rEle != null)
            {
                subDocument.Add(rEle);
            }            

            // The registration element is added first and the settings second; both objects must
            // be non-null here, because a null one throws NullReferenceException.
            tEle = _vehicleRegistrationInfo.GenerateXElement();
            if (tEle != null)
            {
                rEle.Add(tEle);
            }
            sEle = _vehicleRequestSettings.GenerateXElement();
            if (sEle != null)
            {
                rEle.Add(sEle);
            }
            return subDocument;
        }
    }
}
