namespace com.fennozo.CRS.Windows.Models.DialogResult
{
    /// <summary>
    /// How the user closed a message box
    /// </summary>
    public interface IDialogResult
    {
    }
}
