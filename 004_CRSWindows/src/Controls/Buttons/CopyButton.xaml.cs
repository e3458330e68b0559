using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Controls.Buttons
{
    /// <summary>
    /// Interaction logic for CopyButton.xaml
    /// </summary>
    public partial class CopyButton : Button
    {
        /// <summary>
        /// Only loads the XAML. Look and content come from CopyButton.xaml.
        /// </summary>
        public CopyButton()
        {
            this.InitializeComponent();
        }
    }
}
