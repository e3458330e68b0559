using System.Windows;
using System.Windows.Input;

namespace com.fennozo.CRS.Windows.Behaviours
{
    /// <summary>
    /// Executes a command when the element it is attached to is loaded (the pages' LoadingCommand).
    /// </summary>
    public class LoadedCommandBehaviour
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command",
            typeof(ICommand), typeof(LoadedCommandBehaviour),
            new PropertyMetadata(null, OnCommandChanged));

        public static void SetCommand(DependencyObject dp, ICommand value)
        {
            dp.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(DependencyObject dp)
        {
            return (ICommand)dp.GetValue(CommandProperty);
        }

        private static void OnCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                element.Loaded -= Element_Loaded;
                element.Loaded += Element_Loaded;
            }
        }

        private static void Element_Loaded(object sender, RoutedEventArgs e)
        {
            ICommand command = GetCommand((DependencyObject)sender);
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
