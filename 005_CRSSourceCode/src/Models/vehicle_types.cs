/*
 * Mutable pairing of an integer id with a type string, null until set.
 */
namespace com.fennozo.CRSData.Local.Models;

public class vehicle_types
{
    public int id { get; set; }

    public string type { get; set; }
}
