namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for StartupUserControl.xaml
    /// </summary>
    public partial class StartupUserControl : System.Windows.Controls.UserControl
    {
        public StartupUserControl()
        {
            // No code-behind logic. The view is defined entirely by its XAML.
            InitializeComponent();
        }
    }
}
