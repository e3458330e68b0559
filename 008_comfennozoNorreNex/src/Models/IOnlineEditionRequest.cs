/*
 * The same XML string contract, for online edition request objects.
 */
namespace com.fennozo.NorreNex.Models
{
    public interface IOnlineEditionRequest
    {
        string GenerateXml();
    }
}
