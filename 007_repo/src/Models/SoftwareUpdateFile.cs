namespace com.fennozo.DrasaZo.Models
{
    public class SoftwareUpdateFile : UpdateFile
    {
        public string SoftwareVersion { get; set; }
    }
}
