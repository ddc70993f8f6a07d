namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Calls back at most once per period, and only after SetUpdated was called since the last
    /// call. The callback runs through the synchronization context captured at construction, or on
    /// the timer's thread where there is none. The timer stops while nothing is updated.
    /// </summary>
    public class ExUpdateTimer : IDisposable
    {
        private readonly object sync = new object();
        private readonly SynchronizationContext? context = SynchronizationContext.Current;
        private readonly Timer timer;
        private readonly int period;
        private Action? callback;
        private bool updated;
        private bool running;
        private bool disposed;

        public ExUpdateTimer(int period)
        {
            this.period = period;
            timer = new Timer(OnTick);
        }

        /// <summary>
        /// Replaces the callback.
        /// </summary>
        public void SetOnTimer(Action callback)
        {
            this.callback = callback;
        }

        public void SetUpdated()
        {
            lock (sync)
            {
                updated = true;

                if (!running && !disposed)
                {
                    running = true;
                    timer.Change(period, period);
                }
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                disposed = true;
                callback = null;
                timer.Dispose();
            }
        }

        private void OnTick(object? state)
        {
            lock (sync)
            {
                if (disposed)
                    return;

                if (!updated)
                {
                    running = false;
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                    return;
                }

                updated = false;
            }

            ExDefaultTimer.Post(context, callback);
        }
    }
}
