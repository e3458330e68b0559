using System.Collections.Generic;
using System.Linq;

namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes
{
    /// <summary>
    /// A question with the answers it offers.
    /// </summary>
    public class QuestionNode : FormStructureNode
    {
        public List<FormStructureNode> Contents { get; set; } = new();

        public override bool IsDirty()
        {
            // Dirty once any of its answers is. A question with no answer nodes never is.
            return Contents.Any(node => node.IsDirty());
        }
    }
}
