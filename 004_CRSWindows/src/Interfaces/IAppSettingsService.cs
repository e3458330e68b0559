namespace com.fennozo.CRS.Windows.Interfaces
{
}
