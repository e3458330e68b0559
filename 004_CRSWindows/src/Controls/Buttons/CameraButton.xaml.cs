/*
 * Code-behind for a Button subclass whose constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Controls.Buttons
{
    /// <summary>
    /// Interaction logic for CameraButton.xaml
    /// </summary>
    public partial class CameraButton : Button
    {
        public CameraButton()
        {
            this.InitializeComponent();
        }
    }
}
