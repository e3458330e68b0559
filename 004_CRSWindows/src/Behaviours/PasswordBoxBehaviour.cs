/*
 * Lets a PasswordBox's text take part in data binding through an attached Password property.
 * Setting Attach to true subscribes to the box's PasswordChanged event. Each change the user makes
 * is then copied into the attached property, and each value set on the attached property from
 * outside is copied into the box. A private IsUpdating flag marks the user-driven direction so the
 * two copies do not feed each other.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Behaviours
{
    public class PasswordBoxBehaviour
    {
        /// <summary>
        /// Defaults to an empty string, and every change runs through OnPasswordPropertyChanged,
        /// whether it comes from a binding or from PasswordChanged below.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password",
            typeof(string), typeof(PasswordBoxBehaviour),
            new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        public static readonly DependencyProperty AttachProperty =
          DependencyProperty.RegisterAttached("Attach",
          typeof(bool), typeof(PasswordBoxBehaviour),
          new PropertyMetadata(false, Attach));

        private static readonly DependencyProperty IsUpdatingProperty =
           DependencyProperty.RegisterAttached("IsUpdating", typeof(bool),
           typeof(PasswordBoxBehaviour));

        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }
        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }
        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }
        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // The handler is removed while the box is written to, so assigning Password does not
            // raise PasswordChanged and start the copy back the other way.
            passwordBox.PasswordChanged -= PasswordChanged;

            // When IsUpdating is true, the value came from the box itself, so it is not written
            // back; only values from outside reach the box.
            if (!(bool)GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void Attach(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not PasswordBox passwordBox)
                return;

            // Removing on an old true value and adding on a new true value keeps this property
            // from stacking more than one subscription.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // The flag is raised around SetPassword because OnPasswordPropertyChanged runs
            // synchronously inside it and must skip writing the same text back into the box.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
