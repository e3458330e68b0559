/*
 * Converts any object into a one-level XElement by reflection, honouring XmlRoot, XmlElement and
 * XmlIgnore names. For example, a Settings instance has no XmlRoot, so it becomes a Settings
 * element in the XML Schema instance namespace with country and database_version children.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.Extensions
{
    internal static class XElementExtension
    {
        public static XElement ToXElement(this object obj)
        {
            XmlRootAttribute xmlRoot;
            XNamespace ns;
            XmlElementAttribute xmlElement;
            XElement xObj;
            Type type;
            PropertyInfo[] props;
            string rootElementName = string.Empty;
            string elementName = string.Empty;

            type = obj.GetType();
            xmlRoot = type.GetCustomAttribute(typeof(XmlRootAttribute)) as XmlRootAttribute;
            if (xmlRoot != null)
            {
                rootElementName = xmlRoot.ElementName;
                // An XmlRoot without a namespace yields the empty namespace rather than the
                // fallback below.
                ns = xmlRoot.Namespace ?? string.Empty;
            }
            else
            {
                rootElementName = type.Name;
                ns = "http://www.w3.org/2001/XMLSchema-instance";

            }
            // Only public properties without XmlIgnore become child elements.
            props = type.GetProperties().Where(p => p.GetCustomAttribute(typeof(XmlIgnoreAttribute)) == null).ToArray();
            xObj = new XElement(ns + rootElementName);
            if (props != null && props.Count() > 0)
            {
                foreach (PropertyInfo prop in props)
                {
                    xmlElement = prop.GetCustomAttribute(typeof(XmlElementAttribute)) as XmlElementAttribute;
                    if (xmlElement != null)
                    {
                        elementName = xmlElement.ElementName;
                    }
                    else
                    {
                        elementName = prop.Name;
                    }
                    // Children share the root's namespace. Each value is handed to XElement as
                    // content, so null gives an empty element, and this method does not recurse
                    // into nested objects itself.
                    xObj.Add(new XElement(ns + elementName, prop.GetValue(obj)));
                }
            }
            return xObj;
        }
    }
}
