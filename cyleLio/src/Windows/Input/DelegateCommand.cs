/*
 * Wraps a parameterless action and an optional predicate as a WPF command; callers call
 * RaiseCanExecuteChanged so bound controls query CanExecute again.
 */
using System;

namespace cyleLio.Windows.Input
{
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    internal sealed class DelegateCommand : ICommand
    {
        /// <summary>
        /// Held as object, but the only value ever assigned is a non-null Action, so the cast in
        /// Execute holds.
        /// </summary>
        readonly object execute;
        readonly Func<bool> canExecute;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action execute)
            : this(execute, null) { }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
                throw new System.ArgumentNullException(cymeTo.Core.Helpers.ExceptionInfoHelper.GetExceptionInfoWithParameter(nameof(execute),string.Empty));
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public void RaiseCanExecuteChanged()
        {
            // The local copy keeps the null check and the call on one delegate, even if handlers
            // unsubscribe in between.
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, System.EventArgs.Empty);
        }

        public void Execute(object parameter)
        {
            ((Action)execute)();
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate, the command is always executable; the parameter is ignored.
            return(canExecute == null || canExecute());
        }
    }
}
