// Stand-in for the GalaSoft.MvvmLight package (MvvmLightLibs), written for this project.
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Command
{
    /// <summary>
    /// A command that runs an action on its parameter (converted to <typeparamref name="T"/>),
    /// enabled while its optional predicate holds.
    /// The action is held by a strong reference whatever <c>keepTargetAlive</c> says.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, bool keepTargetAlive = false)
            : this(execute, null, keepTargetAlive)
        {
        }

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute, bool keepTargetAlive = false)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Occurs when <see cref="RaiseCanExecuteChanged"/> is called.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Tells the command's users that <see cref="CanExecute"/> may give another answer now.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(ConvertParameter(parameter));
        }

        /// <summary>
        /// Runs the action on the converted parameter if the command can execute.
        /// </summary>
        public virtual void Execute(object parameter)
        {
            T value = ConvertParameter(parameter);
            if (_canExecute == null || _canExecute(value))
            {
                _execute(value);
            }
        }

        // null gives default(T); a value of another type (e.g. the string "True" from XAML) is converted.
        private static T ConvertParameter(object parameter)
        {
            if (parameter == null)
            {
                return default;
            }

            if (parameter is T value)
            {
                return value;
            }

            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(parameter, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
