using System;
using System.Windows.Input;

namespace TorleTec.Utils
{
    /// <summary>
    /// A command that hands Execute and CanExecute on to the delegates it is built with. A null
    /// canExecute means the command can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> m_execute;
        private readonly Predicate<object> m_canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            m_execute = execute;
            m_canExecute = canExecute;
        }

        /// <summary>
        /// Handlers are kept by CommandManager, which raises RequerySuggested when WPF input
        /// happens or InvalidateRequerySuggested is called. CommandManager is reached only here,
        /// so a command that no view has bound runs without WPF.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return m_canExecute == null || m_canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            m_execute(parameter);
        }
    }
}
