using System;
using System.Windows.Input;

namespace WebApiDemoClient
{
    /// <summary>
    /// Wraps an action as an ICommand. A parameterless action ignores the command parameter.
    /// </summary>
    public class CommandHandler : ICommand
    {
        private Action<object> _action;
        public CommandHandler(Action action) : this(parameter => action())
        {
        }
        public CommandHandler(Action<object> action)
        {
            _action = action;
        }
        /// <summary>
        /// Every command is always enabled, so CanExecuteChanged is never raised.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            _action(parameter);
        }
    }
}
