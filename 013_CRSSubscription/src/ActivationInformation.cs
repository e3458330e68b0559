/*
 * Holds the client, product and license details for one activation request and turns them into
 * SubscriptionRequest XML. The action lives in a private field that only SetRequestAction changes,
 * so it has to be set before GenerateActivationInfoXML runs. That method reads every property at
 * the moment of the call and stamps the current local time. Enum-valued properties are written as
 * their integer values, not their names.
 */
namespace com.fennozo.CRSSubscription;
using System.Xml.Linq;
using com.fennozo.CRSGlobals.Constants.Enums;

/* Stores the environement the activation will use to request. Must not be altered outside of Activation Class.*/
public class ActivationInformation
{
    private string _requestAction = string.Empty;
    /// <summary>
    /// Read-only from outside. The value becomes the Action attribute of the request root and stays
    /// empty until SetRequestAction is called.
    /// </summary>
    public string RequestAction
    {
        get
        {
            return _requestAction;
        }
    }
    public string LicenseCode { get; set; } = string.Empty;
    public CRSProduct Product { get; set; } = CRSProduct.CRS_PRODUCTID_UKNOWN;
    public string? IDCode { get; set; }
    public int RenewalCount { get; set; } = 0;
    public string MachineCode { get; set; } = string.Empty;
    public CRSBuildType BuildType { get; set; } = CRSBuildType.Standard;
    public DateTime EndDate { get; set; } = DateTime.MinValue;
    public string Edition { get; set; } = string.Empty;
    public string SoftwareVersion { get; set; } = string.Empty;
    public string DatabaseVersion { get; set; } = string.Empty;
    public string ComputerName { get; set; } = string.Empty;
    public string Organisation { get; set; } = string.Empty;
    public string CompleteActivationCode { get; set; } = string.Empty;
    public string ParentLicenseCode { get; set; } = string.Empty;
    public PlatformOS Platform { get; set; } = PlatformOS.WINDOWS;
    public string? WindowsID { get; set; }
    public string IPAddress { get; set; } = string.Empty;
    public string MacAddress { get; set; } = string.Empty;
    public DeviceType DeviceType { get; set; }
    public string ModelName { get; set; } = string.Empty;
    public CRSProduct ParentProduct { get; set; } = CRSProduct.CRS_PRODUCTID_UKNOWN;
    public LicenseType? InternalLicenseType { get; set; }

    /// <summary>
    /// The string is not checked against the EXS_REQUEST_ACTION_ values in CRSSubscriptionConstants
    /// and goes into the Action attribute exactly as given.
    /// </summary>
    public void SetRequestAction(string action)
    {
        _requestAction = action;
    }

    public string GenerateActivationInfoXML()
    {
        string prodElement = generateProdutElement();
        string winIDElement = generateWindowsIDElement();
        const string LOCALTIME_FORMAT_XML = "yyyy-MM-dd'T'HH:mm:ss";

        // Uses the machine's local clock with no fraction and no zone suffix, so a time of
        // 14:05:09 ends in T14:05:09.
        string LocalTime = DateTime.Now.ToString(LOCALTIME_FORMAT_XML);
        string extraValue = string.Empty;

        // EndDate is written only when it holds a real date. The default MinValue, and MaxValue,
        // leave the Extra element empty.
        if (EndDate > DateTime.MinValue && EndDate < DateTime.MaxValue)
        {
            extraValue = EndDate.ToString(LOCALTIME_FORMAT_XML);
        }

        // Declaring the xsi prefix on the root lets generateProductIDElement put xsi:nil on
        // ProductID without declaring the namespace again.
        XNamespace nameSpace = "http://www.w3.org/2001/XMLSchema-instance";
        // A null IDCode adds no content, so it becomes an empty IDCode element rather than being
        // left out.
        XDocument xmlDoc = new XDocument(
            new XDeclaration("1.0", "UTF-8", "yes"),
            new XElement("SubscriptionRequest",
                new XAttribute("Action", _requestAction),
                new XAttribute(XNamespace.Xmlns + "xsi", nameSpace),
                new XElement("SubscriptionInfo",
                    new XElement("IDCode", IDCode),
                    generateProductIDElement(nameSpace),
                    new XElement("LicenseCode", LicenseCode)
                ),
                new XElement("CRSInfo",
                    new XElement("BuildType", (int)BuildType),
                    new XElement("Edition", Edition),
                    new XElement("SoftwareVersion", SoftwareVersion),
                    new XElement("DatabaseVersion", DatabaseVersion)
                ),
                new XElement("ClientInfo",
                    new XElement("LocalTime", LocalTime),
                    new XElement("ComputerName", ComputerName),
                    new XElement("PlatformOS", (int)Platform),
                    new XElement("IpAddress", IPAddress),
                    new XElement("MacAddress", MacAddress),
                    new XElement("DeviceType", (int)DeviceType),
                    new XElement("ModelName", ModelName),
                    new XElement("Extra", extraValue)
        		)
            ));
        // XDocument.ToString returns the indented element tree without the XDeclaration above, so
        // the returned text starts at SubscriptionRequest.
        return xmlDoc.ToString();
    }

    private XElement generateProductIDElement(XNamespace nameSpace)
    {
        XElement element = null;
        // An unknown product is sent as <ProductID xsi:nil="true" /> instead of a number. Any
        // other product writes (int)Product.
        if (Product == CRSProduct.CRS_PRODUCTID_UKNOWN)
        {
            element = new XElement("ProductID", new XAttribute(nameSpace + "nil", "true"));
        }
        else
        {
            element = new XElement("ProductID", (int)Product);
        }
        return element;
    }

    /// <summary>
    /// Makes the same ProductID choice as plain text through the XML_ELEMENT_ format strings. A
    /// product value of 5 gives &lt;ProductID&gt;5&lt;/ProductID&gt;.
    /// </summary>
    private string generateProdutElement()
    {
        string prodElement = string.Empty;
        if (Product == CRSProduct.CRS_PRODUCTID_UKNOWN)
        {
            prodElement = string.Format(CRSSubscriptionConstants.XML_ELEMENT_EMPTY, CRSSubscriptionConstants.XML_PRODUCTID_ELEMENT);
        }
        else
        {
            prodElement = string.Format(CRSSubscriptionConstants.XML_ELEMENT_WITH_VALUE, CRSSubscriptionConstants.XML_PRODUCTID_ELEMENT, (int)Product,
                CRSSubscriptionConstants.XML_PRODUCTID_ELEMENT);
        }
        return prodElement;
    }

    private string generateWindowsIDElement()
    {
        string winIDElement = string.Empty;
        // A null, empty or whitespace-only WindowsID yields <WindowsID xsi:nil="true"/>. Otherwise
        // the raw value is placed between the tags.
        if (string.IsNullOrWhiteSpace(WindowsID))
        {
            winIDElement = string.Format(CRSSubscriptionConstants.XML_ELEMENT_EMPTY, CRSSubscriptionConstants.XML_WINDOWSID_ELEMENT);
        }
        else
        {
            winIDElement = string.Format(CRSSubscriptionConstants.XML_ELEMENT_WITH_VALUE, CRSSubscriptionConstants.XML_WINDOWSID_ELEMENT, WindowsID,
                CRSSubscriptionConstants.XML_WINDOWSID_ELEMENT);
        }
        return winIDElement;
    }
}
