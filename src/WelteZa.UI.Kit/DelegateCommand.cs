/*
 * Wraps delegates as a WPF ICommand. The optional condition decides CanExecute.
 * RaiseCanExecuteChanged raises the event at once, or posts it to the synchronization context that
 * was current when the command was built. The non-generic form adapts parameterless delegates and
 * ignores the parameter.
 */
using System.Windows.Input;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Command over an action and an optional condition. RaiseCanExecuteChanged tells the bound
    /// controls through the synchronization context captured at construction.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool>? canExecute;
        /// <summary>
        /// This is read once, on the constructing thread. It is null where that thread has no
        /// context, and then every raise runs synchronously.
        /// </summary>
        private readonly SynchronizationContext? context = SynchronizationContext.Current;

        public DelegateCommand(Action<T> execute, Func<T, bool>? canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter) => canExecute?.Invoke(Cast(parameter)) ?? true;

        public void Execute(object? parameter) => execute(Cast(parameter));

        public void RaiseCanExecuteChanged()
        {
            // Posting makes the raise asynchronous: handlers run later on the captured context,
            // possibly after this method returns.
            if (context == null || context == SynchronizationContext.Current)
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            else
                context.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
        }

        /// <summary>
        /// A parameter that is not a T, null included, becomes default(T). For
        /// DelegateCommand&lt;int&gt;, null or "5" gives 0.
        /// </summary>
        private static T Cast(object? parameter) => parameter is T value ? value : default!;
    }

    public class DelegateCommand : DelegateCommand<object?>
    {
        public DelegateCommand(Action execute, Func<bool>? canExecute = null)
            : base(_ => execute(), canExecute == null ? null : _ => canExecute())
        {
        }
    }
}
