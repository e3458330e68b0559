using System.Collections.Generic;
using System.Linq;

namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes
{
    /// <summary>
    /// An answer that is ticked or not, with the nodes shown beneath it when it is ticked.
    /// </summary>
    public class NestedCheckboxAnswerNode : FormStructureNode
    {
        public bool IsChecked { get; set; }

        public List<FormStructureNode> Contents { get; set; } = new();

        public override bool IsDirty()
        {
            // Children count even when the box is unticked, so answers left under an unticked box
            // still make it dirty.
            return IsChecked || Contents.Any(node => node.IsDirty());
        }
    }
}
