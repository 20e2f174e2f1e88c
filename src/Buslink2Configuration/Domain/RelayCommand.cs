/*
 * Adapts delegates to WPF's ICommand. Execute runs the action, and CanExecute runs the optional
 * predicate or returns true when none was given. CanExecuteChanged forwards subscriptions to
 * CommandManager.RequerySuggested, so WPF decides when to re-query. Execute does not consult
 * CanExecute itself.
 */
using System;
using System.Windows.Input;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class RelayCommand : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }
        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(parameter);
        }
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
