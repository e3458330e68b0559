namespace com.fennozo.CRS.Windows.Services.Dialog.Interface;

/// <summary>
/// Base of the dialog services
/// </summary>
public interface IDialogService
{
}
