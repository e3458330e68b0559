/*
 * Settings for the XML store: a fixed file name from the constants, a Directory set by the caller,
 * and store type XML.
 */
namespace com.fennozo.CRSSubscription;

public class SubscriptionInfoXMLSettings : ISubscriptionInfoSettings
{
    public string File { get; private set; }
    /// <summary>
    /// Starts as null despite the non-nullable type until the setter or SetInfoSettings assigns it.
    /// </summary>
    public string Directory { get; set; } = null!;

    public SubscriptionInfoXMLSettings()
    {
        File = CRSSubscriptionConstants.SUBSCRIPTIONINFO_FILENAME_XML;
    }

    public ActivationInformationStoreType GetInformationStoreType()
    {
        return ActivationInformationStoreType.XML;
    }

    public void SetInfoSettings(string directory)
    {
        Directory = directory;
    }
}
