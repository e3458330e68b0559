/*
 * Code-behind for a management view that only loads its XAML-defined content and adds no logic,
 * state or event handling of its own.
 */
using com.fennozo.CRS.Windows.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for ManagementUserControl.xaml
    /// </summary>
    public partial class ManagementUserControl : UserControl
    {
        public ManagementUserControl()
        {
            InitializeComponent();
        }
    }
}
