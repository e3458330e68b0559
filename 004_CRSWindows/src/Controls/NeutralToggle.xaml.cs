/*
 * A two-state toggle with a label for each state and a bool Value that binds two-way by default.
 * SetToggleValue writes its bool argument into Value, so parts of the control can set either state
 * through the command. A change made this way then flows back to a bound source.
 */
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Controls
{
    /// <summary>
    /// Interaction logic for NeutralToggle.xaml
    /// </summary>
    public partial class NeutralToggle : UserControl
    {
        /// <summary>
        /// A plain get-only property with no change notification, assigned once in the constructor
        /// after InitializeComponent.
        /// </summary>
        public RelayCommand<bool> SetToggleValue { get; }

        public static readonly DependencyProperty LabelFalseProperty = DependencyProperty.Register("LabelFalse", typeof(string), typeof(NeutralToggle), new PropertyMetadata(null));
        public static readonly DependencyProperty LabelTrueProperty = DependencyProperty.Register("LabelTrue", typeof(string), typeof(NeutralToggle), new PropertyMetadata(null));
        /// <summary>
        /// Because of BindsTwoWayByDefault, a binding on Value that gives no Mode still pushes
        /// changes made by the command back to its source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(bool), typeof(NeutralToggle), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public NeutralToggle()
        {
            this.InitializeComponent();

            // Value is written through its wrapper, that is through SetValue, so the change
            // reaches two-way bindings.
            SetToggleValue = new RelayCommand<bool>((bool value) =>
            {
                Value = value;
            });
        }

        public string LabelFalse
        {
            get
            {
                return (string)GetValue(LabelFalseProperty);
            }
            set
            {
                SetValue(LabelFalseProperty, value);
            }
        }

        public string LabelTrue
        {
            get
            {
                return (string)GetValue(LabelTrueProperty);
            }
            set
            {
                SetValue(LabelTrueProperty, value);
            }
        }

        public bool Value
        {
            get
            {
                return (bool)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
    }
}
