/*
 * The command the view models hand to their buttons: it runs the given action, and asks the optional
 * check whether it may run (without a check it always may). WPF asks again whenever its command
 * manager suggests that conditions may have changed, as it does for its own commands.
 */
using System;
using System.Windows.Input;

namespace Brarania.Application.ViewModels
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> m_Execute;
        private readonly Predicate<object> m_CanExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return m_CanExecute == null || m_CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            m_Execute(parameter);
        }
    }
}
