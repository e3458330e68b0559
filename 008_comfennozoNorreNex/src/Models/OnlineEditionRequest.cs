/*
 * Serialises Online Edition requests under the fixed root element OnlineEditionRequest; the
 * ToXElement output is placed below that root in a document with a UTF-8 declaration.
 */
using com.fennozo.NorreNex.Extensions;
using System.Xml.Linq;

namespace com.fennozo.NorreNex.Models
{
    public abstract class OnlineEditionRequest : IOnlineEditionRequest
    {
        public string GenerateXml()
        {
            return GenerateRequestDocument().ToString();
        }

        protected internal XDocument GenerateRequestDocument()
        {
            XDocument xDocument = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));

            var rootElem = new XElement("OnlineEditionRequest");
            xDocument.Add(rootElem);

            rootElem.Add(this.ToXElement());

            return xDocument;
        }
    }
}
