namespace com.fennozo.DrasaZo.Models
{
    public class DatabaseInfoFile : UpdateFile
    {
    }
}
