namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// A registration of the dispatch-centre results: the VRS vehicle result (<see cref="ManualSelectionItem.ItemObject"/>)
    /// of a plate shared with this device, grouped by the time of the request.
    /// </summary>
    public class DCSelectionItem : ManualSelectionItem
    {
        public string DCGroup { get; set; }

        public string RegNr { get; set; }

        public string FuelType { get; set; }

        public uint? WeightInKg { get; set; }

        /// <summary>
        /// Hides the base property rather than overriding it, so reads through a
        /// ManualSelectionItem reference see the base value, which starts false.
        /// </summary>
        public bool IsIncludedInLicense { get; set; } = true;
    }
}
