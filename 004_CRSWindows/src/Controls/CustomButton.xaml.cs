/*
 * A user control that wraps a button and exposes its text, command, style, image, image height and
 * a default flag as dependency properties. A parent can then bind each of these on the control,
 * and the control's own XAML reads them back through the property system. All properties are
 * registered without metadata, so they start at the default of their type: null, 0.0 or false.
 */
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.fennozo.CRS.Windows.Controls
{
    /// <summary>
    /// Interaction logic for CustomButton.xaml
    /// </summary>
    public partial class CustomButton : UserControl
    {
        public static readonly DependencyProperty CustomTextProperty = DependencyProperty.Register("CustomText", typeof(string), typeof(CustomButton));
        /// <summary>
        /// The property is typed as RelayCommand rather than ICommand, so the property system
        /// rejects any other command type that is assigned or bound to it.
        /// </summary>
        public static readonly DependencyProperty CustomCommandProperty = DependencyProperty.Register("CustomCommand", typeof(RelayCommand), typeof(CustomButton));
        public static readonly DependencyProperty CustomStyleProperty = DependencyProperty.Register("CustomStyle", typeof(Style), typeof(CustomButton));

        public static readonly DependencyProperty CustomImageProperty = DependencyProperty.Register("CustomImage", typeof(ImageSource), typeof(CustomButton));
        /// <summary>
        /// No metadata is given, so this value-type property reads 0.0 until it is set.
        /// </summary>
        public static readonly DependencyProperty CustomImageHeightProperty = DependencyProperty.Register("CustomImageHeight", typeof(double), typeof(CustomButton));
        /// <summary>
        /// Defaults to false because no metadata is given.
        /// </summary>
        public static readonly DependencyProperty IsDefaultProperty = DependencyProperty.Register("IsDefault", typeof(bool), typeof(CustomButton));

        public CustomButton()
        {
            InitializeComponent();
        }

        public string CustomText
        {
            get
            {
                return (string)GetValue(CustomTextProperty);
            }
            set
            {
                SetValue(CustomTextProperty, value);
            }
        }

        public RelayCommand CustomCommand
        {
            get
            {
                return (RelayCommand)GetValue(CustomCommandProperty);
            }
            set
            {
                SetValue(CustomCommandProperty, value);
            }
        }

        public Style CustomStyle
        {
            get
            {
                return (Style)GetValue(CustomStyleProperty);
            }
            set
            {
                SetValue(CustomStyleProperty, value);
            }
        }

        public ImageSource CustomImage
        {
            get
            {
                return (ImageSource)GetValue(CustomImageProperty);
            }
            set
            {
                SetValue(CustomImageProperty, value);
            }
        }

        public double CustomImageHeight
        {
            get
            {
                return (double)GetValue(CustomImageHeightProperty);
            }
            set
            {
                SetValue(CustomImageHeightProperty, value);
            }
        }

        /// <summary>
        /// Only a setter is exposed, so code reads this value with GetValue(IsDefaultProperty) or
        /// through a binding.
        /// </summary>
        public bool IsDefault
        {
            set
            {
                SetValue(IsDefaultProperty, value);
            }
        }
    }
}
