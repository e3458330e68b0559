/*
 * Converts an object into a flat XElement by reflection, following XmlRoot, XmlElement and
 * XmlIgnore for names the way XmlSerializer would. The root is named from XmlRoot or from the type
 * name. Each public property not marked XmlIgnore becomes one child element, in the root's
 * namespace.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.fennozo.NorreNex.Models;
namespace com.fennozo.NorreNex.Extensions
{
    internal static class XElementExtension
    {
        #region Public Methods

        public static XElement ToXElement(this object obj)
        {
            Type type = null;
            XmlRootAttribute xmlRoot = null;
            XElement result = null;
            XNamespace nameSpace;
            XmlElementAttribute elementAttribute = null;
            PropertyInfo[] properties = null;
            string className = string.Empty;
            string propertyName = string.Empty;

            type = obj.GetType();
            xmlRoot = type.GetCustomAttribute(typeof(XmlRootAttribute)) as XmlRootAttribute;
            if (xmlRoot != null)
            {
                className = xmlRoot.ElementName;
                // A root attribute without a namespace maps to the empty namespace.
                nameSpace = xmlRoot.Namespace ?? string.Empty;
            }
            else
            {
                className = type.Name;
                nameSpace = XNamespace.None;
            }

            properties = type.GetProperties().Where(p => p.GetCustomAttribute(typeof(XmlIgnoreAttribute)) == null).ToArray();

            result = new XElement(nameSpace + className);
            if (properties != null && properties.Count() > 0)
            {
                foreach (PropertyInfo prop in properties)
                {
                    elementAttribute = prop.GetCustomAttribute(typeof(XmlElementAttribute)) as XmlElementAttribute;
                    if (elementAttribute != null)
                    {
                        propertyName = elementAttribute.ElementName;
                    }
                    else
                    {
                        propertyName = prop.Name;
                    }
                    // Children use the root namespace even when their own XmlElement attribute
                    // names another one. Values are added as XElement content without recursion: a
                    // null value gives an empty element, and other objects go through XElement's
                    // own text conversion.
                    result.Add(new XElement(nameSpace + propertyName, prop.GetValue(obj)));
                }
            }

            return result;
        }

        #endregion Public Methods
    }
}
