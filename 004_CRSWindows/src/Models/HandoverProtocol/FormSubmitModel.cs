using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Models.HandoverProtocol
{
    /// <summary>
    /// The body sent to the handover protocol service when a filled-in form is submitted.
    /// </summary>
    public class FormSubmitModel
    {
        public string LicenseCode { get; set; }

        public FormRootNode Form { get; set; }

        public IEnumerable<RecipientSubmitModel> Recipients { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Base64 text is about a third larger than the raw bytes. For example, 3 MB of images
        /// becomes about 4 MB in the body.
        /// </summary>
        public IEnumerable<string> ImagesInBase64 { get; set; }
    }
}
