/*
 * Wraps a parameterless action as an ICommand whose enabled state is a flag fixed at construction.
 * Every Execute and CanExecute overload ignores its argument, then either runs the stored action
 * or returns the flag.
 */
namespace FalconDemo.ViewModel
{
    using System;
    using System.Windows.Input;

    public class DelegateCommand :
        ICommand
    {
        private readonly Action _execute;
        /// <summary>
        /// Readonly, so CanExecute reports the same answer for the command's whole lifetime.
        /// </summary>
        private readonly bool _canExecute;

        /// <summary>
        /// Defaults the command to enabled.
        /// </summary>
        public DelegateCommand(Action execute)
            : this(execute, true)
        {
        }

        public DelegateCommand(Action execute, bool canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        #region ICommand Members

        public void Execute(object parameter)
        {
            _execute();
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public event System.EventHandler CanExecuteChanged;

        #endregion // ICommand Members

        /// <summary>
        /// Overload taking a bool; the argument is ignored just like the object parameter.
        /// </summary>
        public bool CanExecute(bool parameter)
        {
            return _canExecute;
        }

        public void Execute()
        {
            _execute();
        }

        public void RaiseCanExecuteChanged()
        {
            // The null check skips raising when no handler is attached.
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
