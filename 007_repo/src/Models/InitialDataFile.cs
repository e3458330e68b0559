namespace com.fennozo.DrasaZo.Models
{
    public class InitialDataFile : UpdateFile
    {
    }
}
