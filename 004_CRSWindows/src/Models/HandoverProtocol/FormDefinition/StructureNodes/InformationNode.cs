namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes
{
    /// <summary>
    /// A text the form shows; it takes no answer.
    /// </summary>
    public class InformationNode : FormStructureNode
    {
        public override bool IsDirty()
        {
            // Never dirty, because it takes no answer, so it never changes a form's state.
            return false;
        }
    }
}
