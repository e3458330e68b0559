/*
 * Holds the fields of a subscription request that ToString renders through the EXS_XML template,
 * filling in the current local time. Null properties format as empty text.
 */
namespace com.fennozo.CRSSubscription;
using com.fennozo.CRSGlobals.Constants.Enums;

public class ExtranetRequestSettings
{
    public string? RequestAction { get; set; }
    public string? IDCode { get; set; }
    public string? LicenseCode { get; set; }
    public CRSProduct Product { get; set; } = CRSProduct.CRS_PRODUCTID_UKNOWN;
    public CRSBuildType BuildType { get; set; }
    public string? Edition { get; set; }
    public string? SoftwareVersion { get; set; }
    public string? DatabaseVersion { get; set; }
    public string? ComputerName { get; set; }

    public override string ToString()
    {
        string prodElement = generateProdutElement();
        string LocalTime = DateTime.Now.ToString(CRSSubscriptionConstants.LOCALTIME_FORMAT_XML);
        // The arguments fill EXS_XML placeholders 0 to 9 in order, with BuildType passed as its
        // integer value.
        return String.Format(CRSSubscriptionConstants.EXS_XML, RequestAction, IDCode, LicenseCode, prodElement, (int)BuildType, Edition, SoftwareVersion, DatabaseVersion, LocalTime, ComputerName);
    }

    /// <summary>
    /// Ignores Product and returns &lt;ProductID xsi:nil="true"/&gt; every time, so the rendered
    /// request carries no product number.
    /// </summary>
    private string generateProdutElement()
    {
        string prodElement = String.Empty;
        prodElement = string.Format(CRSSubscriptionConstants.XML_ELEMENT_EMPTY, CRSSubscriptionConstants.XML_PRODUCTID_ELEMENT);
        return prodElement;
    }

}
