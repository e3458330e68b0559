namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// The registration a group of <see cref="VRSSelectionItem"/> belongs to, as shown in the group header.
    /// </summary>
    public class GroupedVRSSelectionItems
    {
        public string LongHeader { get; set; }

        public string ShortHeader { get; set; }

        public string Id { get; set; }

        public string GroupedStatus { get; set; }

        public string GroupedExtendedStatus { get; set; }
    }
}
