using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Base of the view models: property change notification, disposables that go with the
    /// instance, and Dispatch, which posts to the synchronization context captured at construction
    /// (the UI thread's) and runs inline where there is none.
    /// </summary>
    public class ExNotifyBase : INotifyPropertyChanged, IDisposable
    {
        private readonly SynchronizationContext? context = SynchronizationContext.Current;
        private readonly List<IDisposable> disposables = new List<IDisposable>();

        public event PropertyChangedEventHandler? PropertyChanged;

        public void Dispatch(Action action)
        {
            if (context == null || context == SynchronizationContext.Current)
                action();
            else
                context.Post(_ => action(), null);
        }

        /// <summary>
        /// The item is disposed with this instance; returns the item.
        /// </summary>
        protected T AttachDispose<T>(T item) where T : IDisposable
        {
            lock (disposables)
                disposables.Add(item);

            return item;
        }

        /// <summary>
        /// Disposes the attached items, the last attached first.
        /// </summary>
        public virtual void Dispose()
        {
            IDisposable[] items;

            lock (disposables)
            {
                items = disposables.ToArray();
                disposables.Clear();
            }

            for (var i = items.Length - 1; i >= 0; i--)
                items[i]?.Dispose();
        }

        /// <summary>
        /// An empty name tells listeners that every property changed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(params string[] propertyNames)
        {
            if (propertyNames.Length == 0)
                OnPropertyChanged(string.Empty);

            foreach (var name in propertyNames)
                OnPropertyChanged(name);
        }

        /// <summary>
        /// Stores a new value and notifies; false, with nothing done, when the value is equal.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            return SetProperty(ref field, value, null, propertyName);
        }

        /// <summary>
        /// As SetProperty, calling onChanged after the value is stored and before listeners hear.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Action? onChanged, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);

            return true;
        }
    }
}
