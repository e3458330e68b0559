namespace com.fennozo.DrasaZo.Models
{
    public class DatabaseSelectionFile : UpdateFile
    {
    }
}
