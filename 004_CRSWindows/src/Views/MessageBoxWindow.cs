using com.fennozo.CRS.Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for MessageBoxWindow.xaml
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        public MessageBoxWindow()
        {
            InitializeComponent();

            this.Closing += MessageBoxWindow_closing;
        }

        private void MessageBoxWindow_closing(object? sender, EventArgs e)
        {
            if (this.DataContext is MessageBoxViewModel<string> vm)
            {
                // No DialogResult means the window closed without a button setting one, such as
                // through the title bar, and this counts as a cancel.
                if (!this.DialogResult.HasValue)
                {
                    vm.IsCanceled = true;
                }

            }
        }

        /// <summary>
        /// Default ShowDialog always return bool and not bool? so we cannot check IsCanceled like this: result ?? IsCanceled == true
        /// -> result is always false and IsCanceled is not checked
        /// </summary>
        public bool? ShowNullableDialog()
        {
            var result = this.ShowDialog();
            // Returning null lets callers tell a cancel apart from an explicit false. This works
            // only when the view model is a MessageBoxViewModel<string>.
            if (this.DataContext is MessageBoxViewModel<string> vm && vm.IsCanceled)
            {
                return null;
            }
            return result;
        }
    }
}
