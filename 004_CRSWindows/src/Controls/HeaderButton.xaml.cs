/*
 * A user control for a header button that exposes a command, tooltip text, visibility and an image
 * path as dependency properties owned by the control. Its XAML and any parent can bind these. Each
 * property is registered without metadata, so it starts at the default of its type.
 */
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Controls
{
    /// <summary>
    /// Interaction logic for HeaderButton.xaml
    /// </summary>
    public partial class HeaderButton : UserControl
    {
        /// <summary>
        /// The property is typed as RelayCommand, so a command of any other ICommand type cannot be
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(RelayCommand), typeof(HeaderButton));
        /// <summary>
        /// "ToolTip" and "Visibility" are registered with HeaderButton as owner. They are separate
        /// properties from the inherited FrameworkElement and UIElement ones of the same name, and
        /// in C# the static type of the reference decides which wrapper a call reaches.
        /// </summary>
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(string), typeof(HeaderButton));
        /// <summary>
        /// Without metadata the default is the enum value 0, which is Visibility.Visible.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(HeaderButton));
        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register("ImagePath", typeof(string), typeof(HeaderButton));

        public HeaderButton()
        {
            InitializeComponent();
        }

        public RelayCommand Command
        {
            get
            {
                return (RelayCommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public string ToolTip
        {
            get
            {
                return (string)GetValue(ToolTipProperty);
            }
            set
            {
                SetValue(ToolTipProperty, value);
            }
        }

        public Visibility Visibility
        {
            get
            {
                return (Visibility)GetValue(VisibilityProperty);
            }
            set
            {
                SetValue(VisibilityProperty, value);
            }
        }

        public string ImagePath
        {
            get
            {
                return (string)GetValue(ImagePathProperty);
            }
            set
            {
                SetValue(ImagePathProperty, value);
            }
        }
    }
}
