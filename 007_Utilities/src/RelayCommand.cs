using System;
using System.Windows.Input;

namespace Utilities
{
    /// <summary>
    /// A command that hands Execute and CanExecute to the delegates it was made with. Without a
    /// CanExecute delegate it can always run. Dispose lets go of both delegates, after which the
    /// command does nothing.
    /// </summary>
    public class RelayCommand : ICommand, IDisposable
    {
        private Action<object> _execute;
        private Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            if (_execute == null)
                return false;
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            if (_execute != null)
                _execute(parameter);
        }

        public void Dispose()
        {
            _execute = null;
            _canExecute = null;
        }
    }
}
