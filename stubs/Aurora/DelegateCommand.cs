// Stand-in for the host platform's command (Aurora.View): a real ICommand over a delegate.
using System;
using System.Windows.Input;

namespace Aurora.View
{
    /// <summary>
    /// Execute calls the given action; CanExecute is true when no predicate was given, otherwise it
    /// returns the predicate's answer.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
