using System.Collections.Generic;
using System.Linq;

namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes
{
    /// <summary>
    /// A category of the form: a titled group of nodes.
    /// </summary>
    public class CategoryNode : FormStructureNode
    {
        public List<FormStructureNode> Contents { get; set; } = new();

        public override bool IsDirty()
        {
            // Dirty as soon as any child is. An empty category is never dirty.
            return Contents.Any(node => node.IsDirty());
        }
    }
}
