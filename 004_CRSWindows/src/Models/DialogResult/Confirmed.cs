namespace com.fennozo.CRS.Windows.Models.DialogResult
{
    /// <summary>
    /// The user confirmed the message box
    /// </summary>
    public class Confirmed : IDialogResult
    {
    }
}
