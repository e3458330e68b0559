// Stand-in for the GalaSoft.MvvmLight package (MvvmLightLibs), written for this project.
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Command
{
    /// <summary>
    /// A command that runs an action, enabled while its optional predicate holds.
    /// The action is held by a strong reference whatever <c>keepTargetAlive</c> says.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, bool keepTargetAlive = false)
            : this(execute, null, keepTargetAlive)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute, bool keepTargetAlive = false)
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
            return _canExecute == null || _canExecute();
        }

        /// <summary>
        /// Runs the action if the command can execute.
        /// </summary>
        public virtual void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }
    }
}
