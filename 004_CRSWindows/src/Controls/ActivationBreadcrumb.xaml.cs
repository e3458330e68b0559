/*
 * A user control with four brush dependency properties, one for each circle of the breadcrumb, so
 * that each activation step can be coloured on its own. The values live in the WPF property
 * system, which lets them be bound, styled or animated. No default metadata is registered, so each
 * brush stays null until it is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.fennozo.CRS.Windows.Controls
{
    /// <summary>
    /// Interaction logic for ActivationBreadcrumb.xaml
    /// </summary>
    public partial class ActivationBreadcrumb : UserControl
    {
        /// <summary>
        /// Bindings look a property up by its registered name, so "CircleColor1" to "CircleColor4"
        /// must stay equal to the names of the CLR wrappers below. The field names put the digit
        /// after "Property" rather than before it.
        /// </summary>
        public static readonly DependencyProperty CircleColorProperty1 = DependencyProperty.Register("CircleColor1", typeof(Brush), typeof(ActivationBreadcrumb));
        public static readonly DependencyProperty CircleColorProperty2 = DependencyProperty.Register("CircleColor2", typeof(Brush), typeof(ActivationBreadcrumb));
        public static readonly DependencyProperty CircleColorProperty3 = DependencyProperty.Register("CircleColor3", typeof(Brush), typeof(ActivationBreadcrumb));
        public static readonly DependencyProperty CircleColorProperty4 = DependencyProperty.Register("CircleColor4", typeof(Brush), typeof(ActivationBreadcrumb));

        public ActivationBreadcrumb()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. Bindings and styles write through
        /// the property system and skip them, so any logic added here would not run for bound
        /// values.
        /// </summary>
        public Brush CircleColor1
        {
            get
            {
                return (Brush)GetValue(CircleColorProperty1);
            }
            set
            {
                SetValue(CircleColorProperty1, value);
            }
        }

        public Brush CircleColor2
        {
            get
            {
                return (Brush)GetValue(CircleColorProperty2);
            }
            set
            {
                SetValue(CircleColorProperty2, value);
            }
        }
        public Brush CircleColor3
        {
            get
            {
                return (Brush)GetValue(CircleColorProperty3);
            }
            set
            {
                SetValue(CircleColorProperty3, value);
            }
        }
        public Brush CircleColor4
        {
            get
            {
                return (Brush)GetValue(CircleColorProperty4);
            }
            set
            {
                SetValue(CircleColorProperty4, value);
            }
        }
    }
}
