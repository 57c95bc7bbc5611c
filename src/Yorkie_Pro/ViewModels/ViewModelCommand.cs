/*
 * Wraps an execute action and an optional predicate as an ICommand. Without a predicate the
 * command can always execute, and CanExecuteChanged is tied to WPF's
 * CommandManager.RequerySuggested, so bound controls re-query whenever the command manager
 * suggests.
 */
using System;
using System.Windows.Input;

namespace Yorkie_Pro.ViewModels
{
    public class ViewModelCommand : ICommand
    {
        private readonly Action<object> _executeAction;
        private readonly Predicate<object> _canExecuteAction;

        public ViewModelCommand(Action<object> executeAction)
        {
            _executeAction = executeAction;
            _canExecuteAction = null;
        }

        public ViewModelCommand(Action<object> executeAction, Predicate<object> canExecuteAction)
        {
            _executeAction = executeAction;
            _canExecuteAction = canExecuteAction;
        }


        public event EventHandler CanExecuteChanged
        {
            // Handlers are forwarded to RequerySuggested, so this command cannot raise the event
            // for itself alone.
            add => System.Windows.Input.CommandManager.RequerySuggested += value;
            remove => System.Windows.Input.CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecuteAction == null || _canExecuteAction(parameter);
        }

        public void Execute(object parameter)
        {
            _executeAction(parameter);
        }
    }
}
