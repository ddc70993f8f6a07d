using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace WelteZa.Common.Services
{
    /// <summary>
    /// Guards single instances with a named mutex per id.
    /// </summary>
    public static class SingleApplicationService
    {
        private static readonly Dictionary<string, Mutex> Mutexes = new Dictionary<string, Mutex>();

        /// <summary>
        /// True when this process holds the id, false when another process holds it.
        /// </summary>
        public static bool Register(string id)
        {
            lock (Mutexes)
            {
                if (Mutexes.ContainsKey(id))
                    return true;

                var mutex = new Mutex(false, id);
                bool owned;
                try
                {
                    owned = mutex.WaitOne(0);
                }
                catch (AbandonedMutexException)
                {
                    owned = true;
                }

                if (!owned)
                {
                    mutex.Dispose();
                    return false;
                }

                Mutexes.Add(id, mutex);
                return true;
            }
        }

        public static void Release(string id)
        {
            lock (Mutexes)
            {
                if (!Mutexes.Remove(id, out var mutex))
                    return;

                try
                {
                    mutex.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                    // Taken on another thread; disposing lets it go.
                }

                mutex.Dispose();
            }
        }

        /// <summary>
        /// Brings the main window of another process of this program to the front.
        /// </summary>
        public static void SwitchToExisting()
        {
            using var current = Process.GetCurrentProcess();
            var other = Process.GetProcessesByName(current.ProcessName).FirstOrDefault(x => x.Id != current.Id);
            if (other != null)
                SwitchToExisting(other);
        }

        /// <summary>
        /// Brings the main window of the process to the front where the platform allows it.
        /// </summary>
        public static void SwitchToExisting(Process process)
        {
            if (!OperatingSystem.IsWindows())
                return;

            var handle = process.MainWindowHandle;
            if (handle == IntPtr.Zero)
                return;

            if (IsIconic(handle))
                ShowWindow(handle, RestoreCommand);

            SetForegroundWindow(handle);
        }

        private const int RestoreCommand = 9;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr handle);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr handle, int command);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr handle);
    }
}
