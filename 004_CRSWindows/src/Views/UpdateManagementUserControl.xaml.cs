/*
 * Code-behind that only loads the update-management layout from its XAML and adds no behaviour.
 */
namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for UpdateManagementUserControl.xaml
    /// </summary>
    public partial class UpdateManagementUserControl : System.Windows.Controls.UserControl
    {
        public UpdateManagementUserControl()
        {
            InitializeComponent();
        }
    }
}
