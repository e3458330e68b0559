/*
 * Brings the main window to the front from any thread by running the steps synchronously on the UI
 * dispatcher.
 */
using System.Windows;
using ReactiveUI;

namespace com.fennozo.CRS.Windows.HelperFunctions;

public static class UIVisibilityHelperFunctions
{
    public static void BringApplicationToForeGround()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            var mainwindow = Application.Current.MainWindow;
            if (!mainwindow.IsVisible)
            {
                mainwindow.Show();
            }

            if (mainwindow.WindowState == WindowState.Minimized)
            {
                mainwindow.WindowState = WindowState.Normal;
            }

            mainwindow.Activate();
            // Setting Topmost on and then off lifts the window above others without leaving it
            // pinned on top.
            mainwindow.Topmost = true;
            mainwindow.Topmost = false;
            mainwindow.Focus();
        });
    }
}
