namespace com.fennozo.CRS.Windows.Models.DialogResult
{
    /// <summary>
    /// The user denied the message box
    /// </summary>
    public class Dismissed : IDialogResult
    {
    }
}
