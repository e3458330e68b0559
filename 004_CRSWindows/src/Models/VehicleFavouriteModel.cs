/*
 * Holds one favourite vehicle entry; VehicleListResult uses RecId as its identity when adding and
 * removing.
 */
using com.fennozo.CRSGlobals.Models;

namespace com.fennozo.CRS.Windows.Models
{
	public class VehicleFavouriteModel
	{
		public uint RecId { get; set; }

		public VehicleRegistrationInfo VehicleRegistrationInfo { get; set; }

		public bool IsExtraModelInfoNameIncluded { get; set; }
	}
}
