/*
 * Wraps Task-returning delegates as WPF ICommand objects so view models can bind controls to
 * asynchronous work. The non-generic form takes no argument and has an optional predicate. The
 * generic form casts the command parameter to T before passing it to its delegate. Both forward
 * CanExecuteChanged to CommandManager.RequerySuggested, so WPF re-evaluates enablement whenever it
 * requeries commands, not on an explicit notification.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GALNERARemovalToolLib
{

    //You'd call this one where your AsyncDelegate takes no parameters.
    internal class MVVMCommand : ICommand
    {
        readonly Func<Task> _execute;
        readonly Func<bool>? _canExecute;

        public event EventHandler? CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public MVVMCommand(Func<Task> execute) : this(execute, null) { }

        public MVVMCommand(Func<Task> execute, Func<bool>? canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// With no predicate the command can always run.
        /// </summary>
        public bool CanExecute(object? parameter) => _canExecute?.Invoke() ?? true;

        /// <summary>
        /// Because this is async void, WPF gets control back as soon as the delegate first yields,
        /// and the caller cannot observe when the work completes.
        /// </summary>
        public async void Execute(object? parameter) => await _execute();
    }
    //You'd call this one where your AsyncDelegate takes in a parameter.
    public class MVVMCommand<T> : ICommand
    {
        readonly Func<T?, Task> _execute;
        readonly Func<T, bool>? _canExecute;

        public event EventHandler? CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public MVVMCommand(Func<T?, Task> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        /// <summary>
        /// The parameter is cast straight to T, so a parameter of an incompatible type makes the
        /// cast throw.
        /// </summary>
        public bool CanExecute(object? parameter) => _canExecute == null || _canExecute((T)parameter);

        public async void Execute(object? parameter) => await _execute((T)parameter);
    }
}
