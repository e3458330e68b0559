using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition
{
    /// <summary>
    /// A form being filled in (a draft): the form with its answers, the page reached, pictures, notes and recipients.
    /// </summary>
    public class FormStatusModel
    {
        public string Id { get; set; }

        public int CurrentPageIndex { get; set; }

        public FormRootNode Form { get; set; }

        /// <summary>
        /// Pictures and Recipients start null, unlike the node lists, which start empty.
        /// </summary>
        public List<PictureModel> Pictures { get; set; }

        public string Notes { get; set; }

        public List<RecipientSubmitModel> Recipients { get; set; }
    }
}
