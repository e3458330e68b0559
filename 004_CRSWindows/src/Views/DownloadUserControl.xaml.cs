using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for DownloadUserControl.xaml
    /// </summary>
    public partial class DownloadUserControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this class adds no behaviour.
        /// </summary>
        public DownloadUserControl()
        {
            InitializeComponent();
        }
    }
}
