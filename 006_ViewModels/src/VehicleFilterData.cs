/*
 * Pairs the current database with the latest available one; either may be null.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class VehicleFilterData
    {
        public string? CurrentDb { get; set; }

        public string? LatestAvailableDb { get; set; }
    }
}
