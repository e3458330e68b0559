/*
 * Code-behind for the exception window; it only builds the window from its markup.
 */
using com.fennozo.CRS.Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    public partial class ExceptionWindow : Window
    {
        public ExceptionWindow()
        {
            InitializeComponent();
        }
    }
}
