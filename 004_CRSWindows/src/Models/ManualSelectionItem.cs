namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// An item of a vehicle selection list: the selected object (make, model, ..., vehicle) and the text shown for it.
    /// </summary>
    public class ManualSelectionItem
    {
        /// <summary>
        /// Untyped: it holds whichever kind of object the list selects, so readers must cast it.
        /// </summary>
        public object ItemObject { get; set; }

        public string ItemDescription { get; set; }

        public bool IsIncludedInLicense { get; set; }
    }
}
