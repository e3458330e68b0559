namespace com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes
{
    /// <summary>
    /// An answer that takes a measured temperature.
    /// </summary>
    public class TemperatureMeasurementNode : FormStructureNode
    {
        public double? Temperature { get; set; }

        public override bool IsDirty()
        {
            // A temperature of zero is a real measurement and counts. Only null counts as
            // unanswered.
            return Temperature.HasValue;
        }
    }
}
