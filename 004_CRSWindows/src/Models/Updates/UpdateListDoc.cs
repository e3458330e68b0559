/*
 * XML mapping of an update list. The root update_list element carries a version attribute and
 * holds product elements. Each product has a target attribute and vehicle_info entries, and each
 * entry lists its record ids.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace com.fennozo.CRS.Windows.Models.Updates
{
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
  [System.Xml.Serialization.XmlRootAttribute("update_list", IsNullable = false)]
  public class UpdateListDoc
  {

    /// <summary>
    /// Each repeated product element becomes one list entry, with no wrapping element around them.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("product")]
    public List<product> products { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string version { get; set; }
  }

  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)] 
  public class product
  {

    [System.Xml.Serialization.XmlElementAttribute("vehicle_info")]
    public List<vehicle_info> vehicle_info_list;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string target { get; set; }
  }

  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
  public class vehicle_info
  {

    /// <summary>
    /// With no attribute, desc, region and reason map to child elements of the same names.
    /// </summary>
    public string desc { get; set; }

    public string region { get; set; }

    public string reason { get; set; }

    /// <summary>
    /// Read from a rec_ids element wrapping rec_id children, each parsed as a uint.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute(ElementName = "rec_id")]
    [System.Xml.Serialization.XmlArrayAttribute(ElementName = "rec_ids")]
    public List<uint> rec_ids { get; set; }
  }

}
