/*
 * Serialises a request as an XML document with a UTF-8 declaration, a root element named by Root,
 * and the request's ToXElement output as the single child. A subclass must set Root before
 * GenerateXml is called, as AppStoreAccountInfo does in its constructor.
 */
using System.Xml.Linq;
using com.fennozo.NorreNex.Extensions;

namespace com.fennozo.NorreNex.Models
{
    public abstract class ExtranetServiceRequest : IExtranetServiceRequest
    {
        internal string Root { get; set; }
        public string GenerateXml()
        {
            return GenerateRequestDocument().ToString();
        }

        protected internal virtual XDocument GenerateRequestDocument()
        {
            XDocument xDocument = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));

            var rootElem = new XElement(Root);
            xDocument.Add(rootElem);

            rootElem.Add(this.ToXElement());

            return xDocument;
        }
    }
}
