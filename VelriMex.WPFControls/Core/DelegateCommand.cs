/*
 * Wraps a parameterless action as an ICommand that ignores its parameter and reports that it can
 * always execute.
 */
using System;
using System.Windows.Input;

namespace VelriMex.WPFControls.Core
{
    /// <summary>
    /// An ICommand that runs the given action; it can always execute.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            this.executeMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers go to CommandManager.RequerySuggested, so WPF raises this event on its own
            // input-driven requeries rather than the command raising it.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            this.executeMethod();
        }
    }
}
