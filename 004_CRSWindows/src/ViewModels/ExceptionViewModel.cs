/*
 * Holds an error message and a command that closes whichever window is passed to it.
 */
namespace com.fennozo.CRS.Windows.ViewModels;

using GalaSoft.MvvmLight.Command;
using System.Windows;

public class ExceptionViewModel
{
    public ExceptionViewModel(string message)
    {
        Message = message;
        CloseErrorMessageCommand = new RelayCommand<Window>((w) =>
        {
            // With a null parameter the command does nothing.
            w?.Close();
        });
    }

    public string Message { get; set; }

    public RelayCommand<Window> CloseErrorMessageCommand { get; set; }
}
