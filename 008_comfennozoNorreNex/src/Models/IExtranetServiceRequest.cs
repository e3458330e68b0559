/*
 * Contract for request objects that serialize themselves to an XML string.
 */
namespace com.fennozo.NorreNex.Models
{
    public interface IExtranetServiceRequest
    {
        string GenerateXml();
    }
}
