namespace com.fennozo.CRS.Windows.Models.DialogResult
{
    /// <summary>
    /// The user asked to refresh the choices of the message box
    /// </summary>
    public class Refreshed : IDialogResult
    {
    }
}
