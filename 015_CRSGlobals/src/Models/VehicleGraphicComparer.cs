/*
 * Treats two vehicle graphics as equal when their file number and update version match by ordinal,
 * case-sensitive string comparison; the id, components, package and release are ignored.
 * GetHashCode XORs the same two fields and counts null as zero, so it stays consistent with
 * Equals.
 */
#nullable disable

namespace com.fennozo.CRSGlobals.Models
{
    public class VehicleGraphicComparer : IEqualityComparer<VehicleGraphic>
    {
        public bool Equals(VehicleGraphic x, VehicleGraphic y)
        {
            if (ReferenceEquals(x, y))
                return true;

            // Both-null was accepted above, so here exactly one side is null.
            if (x == null || y == null)
                return false;

            return
                x.VehicleGraphicVehicleFileNr == y.VehicleGraphicVehicleFileNr &&
                x.VehicleGraphicUpdVersion == y.VehicleGraphicUpdVersion;
        }

        public int GetHashCode(VehicleGraphic obj)
        {
            if (obj == null)
                return 0;
            var hashCode = (obj.VehicleGraphicVehicleFileNr == null ? 0 : obj.VehicleGraphicVehicleFileNr.GetHashCode()) ^
                            (obj.VehicleGraphicUpdVersion == null ? 0 : obj.VehicleGraphicUpdVersion.GetHashCode());

            return hashCode;
        }
    }
}
