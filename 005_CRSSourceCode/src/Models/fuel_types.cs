/*
 * Pairs a fuel type with its translated text; both strings are settable.
 */
namespace com.fennozo.CRSData.Local.Models
{
    public class fuel_types
    {
        public string type { get; set; }
        public string translated_type { get; set; }
    }
}
