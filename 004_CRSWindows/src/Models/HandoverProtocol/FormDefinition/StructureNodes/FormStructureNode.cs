namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes
{
    /// <summary>
    /// A node of a handover form: a category, a question, an information or an answer.
    /// </summary>
    public abstract class FormStructureNode
    {
        /// <summary>
        /// The text the node shows.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Whether an answer in this node has been filled in.
        /// </summary>
        public abstract bool IsDirty();
    }
}
