using com.fennozo.CRSGlobals.Models;

namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// An item of a VRS result list: a CRS match (or the status text of a registration without one) under its registration.
    /// </summary>
    public class VRSSelectionItem : ManualSelectionItem
    {
        public VRSSelectionItem()
        {
        }

        /// <summary>
        /// VrsFuelType is get-only and set only here; the parameterless constructor leaves it at
        /// its default.
        /// </summary>
        public VRSSelectionItem(VrsFuelType vrsFuelType)
        {
            VrsFuelType = vrsFuelType;
        }

        public string ItemDetails { get; set; }

        public string RegNr { get; set; }

        public uint? WeightInKg { get; set; }

        public VrsFuelType VrsFuelType { get; }

        public GroupedVRSSelectionItems Group { get; set; }

        /// <summary>
        /// Only an explicit false marks the item as outside the licence.
        /// </summary>
        public bool IsIncludedInLicense { get; set; } = true;
    }
}
