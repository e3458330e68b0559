using System;

namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes
{
    /// <summary>
    /// An answer that takes a date and time.
    /// </summary>
    public class DateTimeAnswerNode : FormStructureNode
    {
        public DateTime? Answer { get; set; }

        public override bool IsDirty()
        {
            // Any date counts, even DateTime.MinValue. Only null counts as unanswered.
            return Answer.HasValue;
        }
    }
}
