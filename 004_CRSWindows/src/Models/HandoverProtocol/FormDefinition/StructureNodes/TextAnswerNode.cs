namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes
{
    /// <summary>
    /// An answer that takes a free text.
    /// </summary>
    public class TextAnswerNode : FormStructureNode
    {
        public string Answer { get; set; }

        public override bool IsDirty()
        {
            // Null, empty and whitespace-only text all count as unanswered.
            return !string.IsNullOrWhiteSpace(Answer);
        }
    }
}
