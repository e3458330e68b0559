namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes
{
    /// <summary>
    /// An answer that is ticked or not.
    /// </summary>
    public class CheckboxAnswerNode : FormStructureNode
    {
        public bool IsChecked { get; set; }

        public override bool IsDirty()
        {
            // An unticked box counts as not filled in, and every box starts unticked.
            return IsChecked;
        }
    }
}
