namespace com.fennozo.DrasaZo.Models
{
    public class DatabaseUpdateFile : UpdateFile
    {
    }
}
