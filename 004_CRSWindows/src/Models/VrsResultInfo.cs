/*
 * Plain data holder carrying a vehicle result together with a registration number string.
 */
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Models
{
	public class VrsResultInfo
	{
		public VehicleResult vehicleResult { get; set; }

		public string regNr { get; set; }
	}
}
