using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace com.fennozo.CRS.Windows.Behaviours
{
    /// <summary>
    /// Executes a command when the element it is attached to is loaded (the pages' LoadingCommand), and another when
    /// it is unloaded (the pages' UnloadingCommand: cameras stopped, drafts kept, handlers unhooked), and another when
    /// one of its bindings (NotifyOnSourceUpdated=True) has written the user's change to the view model (a selection, a date).
    /// </summary>
    public class LoadedCommandBehaviour
    {
        /// <summary>
        /// Setting any of these attached properties in XAML triggers its change callback, which
        /// hooks the matching element event.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command",
            typeof(ICommand), typeof(LoadedCommandBehaviour),
            new PropertyMetadata(null, OnCommandChanged));

        public static readonly DependencyProperty UnloadedCommandProperty =
            DependencyProperty.RegisterAttached("UnloadedCommand",
            typeof(ICommand), typeof(LoadedCommandBehaviour),
            new PropertyMetadata(null, OnUnloadedCommandChanged));

        public static readonly DependencyProperty SourceUpdatedCommandProperty =
            DependencyProperty.RegisterAttached("SourceUpdatedCommand",
            typeof(ICommand), typeof(LoadedCommandBehaviour),
            new PropertyMetadata(null, OnSourceUpdatedCommandChanged));

        public static void SetSourceUpdatedCommand(DependencyObject dp, ICommand value)
        {
            dp.SetValue(SourceUpdatedCommandProperty, value);
        }

        public static ICommand GetSourceUpdatedCommand(DependencyObject dp)
        {
            return (ICommand)dp.GetValue(SourceUpdatedCommandProperty);
        }

        public static void SetUnloadedCommand(DependencyObject dp, ICommand value)
        {
            dp.SetValue(UnloadedCommandProperty, value);
        }

        public static ICommand GetUnloadedCommand(DependencyObject dp)
        {
            return (ICommand)dp.GetValue(UnloadedCommandProperty);
        }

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
            // Only FrameworkElement targets are wired, and other targets are ignored silently.
            if (sender is FrameworkElement element)
            {
                // Removing first keeps a single handler when the command is set again. Clearing it
                // leaves the handler, but Execute skips null.
                element.Loaded -= Element_Loaded;
                element.Loaded += Element_Loaded;
            }
        }

        private static void OnUnloadedCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                element.Unloaded -= Element_Unloaded;
                element.Unloaded += Element_Unloaded;
            }
        }

        private static void OnSourceUpdatedCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                element.SourceUpdated -= Element_SourceUpdated;
                element.SourceUpdated += Element_SourceUpdated;
            }
        }

        /// <summary>
        /// The command is read when the event fires, so a rebound command is used on the next
        /// event. Loaded can fire more than once per element.
        /// </summary>
        private static void Element_Loaded(object sender, RoutedEventArgs e)
        {
            Execute(GetCommand((DependencyObject)sender));
        }

        private static void Element_Unloaded(object sender, RoutedEventArgs e)
        {
            Execute(GetUnloadedCommand((DependencyObject)sender));
        }

        /// <summary>
        /// SourceUpdated bubbles, so bindings on child elements with NotifyOnSourceUpdated=True
        /// also trigger it.
        /// </summary>
        private static void Element_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            Execute(GetSourceUpdatedCommand((DependencyObject)sender));
        }

        /// <summary>
        /// Commands always receive a null parameter and run only if CanExecute(null) is true.
        /// </summary>
        private static void Execute(ICommand command)
        {
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
