using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes;
using System.Collections.Generic;
using System.Linq;

namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition
{
    /// <summary>
    /// A handover form: its title and the structure nodes that make up its pages.
    /// </summary>
    public class FormRootNode
    {
        public string Id { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Starts empty so IsDirty works before any contents are assigned. Assigning null would
        /// make IsDirty throw.
        /// </summary>
        public List<FormStructureNode> Contents { get; set; } = new();

        /// <summary>
        /// Whether any answer of the form has been filled in.
        /// </summary>
        public bool IsDirty()
        {
            // Recurses through each node's IsDirty. A form with no contents is never dirty.
            return Contents.Any(node => node.IsDirty());
        }
    }
}
