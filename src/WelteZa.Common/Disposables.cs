/*
 * Supplies multicast handler lists whose subscriptions are IDisposable tokens, and a token that
 * disposes a group of items at once. Handler lists are copy-on-write arrays: Attach and detach
 * build a new array under a lock, while Invoke reads the current array without locking and calls
 * each handler in attach order. DisposableBase and the ToToken extension build on DisposableToken
 * so owners can tie subscriptions to their own lifetime.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace WelteZa.Common
{
    /// <summary>
    /// A list of handlers: Attach returns an IDisposable that detaches the handler again.
    /// </summary>
    public abstract class DisposableActionBase<TAction> where TAction : class
    {
        private readonly object syncRoot = new object();
        private TAction[] actions = Array.Empty<TAction>();

        /// <summary>
        /// Volatile.Read gives invokers the latest published array; since a published array is
        /// never changed, a handler attached or detached during Invoke doesn't affect that call.
        /// </summary>
        protected TAction[] Actions => Volatile.Read(ref actions);

        public IDisposable Attach(TAction action)
        {
            ArgumentNullException.ThrowIfNull(action);
            lock (syncRoot)
            {
                actions = [.. actions, action];
            }

            return new ActionDisposable(() =>
            {
                lock (syncRoot)
                {
                    // Removes only the first match, so a handler attached twice needs both tokens
                    // disposed before it stops running.
                    var list = new List<TAction>(actions);
                    list.Remove(action);
                    actions = list.ToArray();
                }
            });
        }
    }

    public class DisposableAction : DisposableActionBase<Action>
    {
        public void Invoke()
        {
            foreach (var action in Actions)
                action();
        }
    }

    public class DisposableAction<T> : DisposableActionBase<Action<T>>
    {
        public void Invoke(T arg)
        {
            foreach (var action in Actions)
                action(arg);
        }
    }

    public class DisposableAction<T1, T2> : DisposableActionBase<Action<T1, T2>>
    {
        public void Invoke(T1 arg1, T2 arg2)
        {
            foreach (var action in Actions)
                action(arg1, arg2);
        }
    }

    /// <summary>
    /// Disposes all attached items together. A reusable token takes new items after Dispose; any
    /// other token disposes an item attached after Dispose at once.
    /// </summary>
    public class DisposableToken : IDisposable
    {
        private readonly List<IDisposable> items = new List<IDisposable>();
        private readonly bool reusable;
        private bool disposed;

        public DisposableToken(bool reusable = false)
        {
            this.reusable = reusable;
        }

        public DisposableToken Attach(IDisposable? item)
        {
            if (item == null)
                return this;

            lock (items)
            {
                if (!disposed)
                {
                    items.Add(item);
                    return this;
                }
            }

            item.Dispose();
            return this;
        }

        public void Dispose()
        {
            IDisposable[] list;
            lock (items)
            {
                // Items are copied and cleared under the lock but disposed outside it, so other
                // threads can attach while the items are being disposed.
                list = items.ToArray();
                items.Clear();
                // For a reusable token disposed stays false, so later Attach calls keep collecting
                // items for the next Dispose.
                disposed = !reusable;
            }

            foreach (var item in list)
                item.Dispose();
        }
    }

    public static class DisposableExtensions
    {
        public static DisposableToken ToToken(this IDisposable item, bool reusable) => new DisposableToken(reusable).Attach(item);
    }

    public abstract class DisposableBase : IDisposable
    {
        private readonly DisposableToken disposables = new DisposableToken();

        protected void AttachDispose(IDisposable item) => disposables.Attach(item);

        public virtual void Dispose() => disposables.Dispose();
    }

    internal sealed class ActionDisposable : IDisposable
    {
        private Action? action;

        public ActionDisposable(Action action)
        {
            this.action = action;
        }

        /// <summary>
        /// Interlocked.Exchange clears the action before running it, so disposing the same object
        /// twice or from two threads runs the action only once.
        /// </summary>
        public void Dispose() => Interlocked.Exchange(ref action, null)?.Invoke();
    }
}
