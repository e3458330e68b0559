/*
 * Code-behind that only loads the registered-data layout from its XAML.
 */
namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for RegisteredDataUserControl.xaml
    /// </summary>
    public partial class RegisteredDataUserControl : System.Windows.Controls.UserControl
    {
        public RegisteredDataUserControl()
        {
            InitializeComponent();
        }
    }
}
