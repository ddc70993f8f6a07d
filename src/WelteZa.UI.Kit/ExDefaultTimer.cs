namespace WelteZa.UI.Kit
{
    /// <summary>
    /// A shared refresh rate for what is redrawn on a clock rather than on changes.
    /// </summary>
    public static class ExDefaultTimer
    {
        private const int Period = 500;

        /// <summary>
        /// Calls back each period through the synchronization context of the caller, until the
        /// result is disposed.
        /// </summary>
        public static IDisposable SetOnTimer(Action callback)
        {
            var context = SynchronizationContext.Current;

            return new Timer(_ => Post(context, callback), null, Period, Period);
        }

        internal static void Post(SynchronizationContext? context, Action? callback)
        {
            if (callback == null)
                return;

            if (context == null)
                callback();
            else
                context.Post(_ => callback(), null);
        }
    }
}
