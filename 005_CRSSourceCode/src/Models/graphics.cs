/*
 * Mutable graphics row: numeric id plus vehicle file number, components, update version, package
 * and release strings.
 */
namespace com.fennozo.CRSData.Local.Models
{
    public class graphics
    {
        public uint id { get; set; }
        public string vehicle_file_nr { get; set; }
        public string components { get; set; }
        public string upd_version { get; set; }
        public string upd_package { get; set; }
        public string release { get; set; }
    }
}
