/*
 * Catches unhandled exceptions from the app domain, the WPF dispatcher and unobserved tasks, and
 * shows at most one report dialog at a time on a dedicated STA thread. HandleException stores the
 * message and full text in fields and signals a shared AutoResetEvent. The viewer thread then
 * copies the current logs into a fresh folder, shows the dialog, deletes the copy and waits again.
 * When a dialog closes and no main window is left, it shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WelteZa.Logger;

namespace WelteZa.Common.ExceptionHandler
{
    internal class ExceptionHandlerService
    {
        private readonly string logsPath;
        /// <summary>
        /// This is captured once, when the type is first used, so Application.Current must already
        /// exist at that point; it is how the viewer thread reaches the UI thread.
        /// </summary>
        private static readonly Dispatcher Dispatcher = Application.Current.Dispatcher;
        private static readonly AutoResetEvent ExceptionResetEvent = new AutoResetEvent(false);
        private readonly string exceptionFolderPath;
        private readonly Thread viewerThread;
        private readonly ILog logger = LogFactory.GetLogger<ExceptionHandlerService>();
        private readonly List<Predicate<Exception>> predicates = new List<Predicate<Exception>>();
        private readonly object handleLock = new object();
        private ExceptionHandlerManager exceptionHandlerManager;
        /// <summary>
        /// This is true from the moment an exception is accepted until the viewer finishes its
        /// dialog and cleanup; while it is true, new exceptions are dropped.
        /// </summary>
        private bool isRunning;
        private string message = string.Empty;
        private string ex = string.Empty;

        public ExceptionHandlerService(ICommand restartCommand, string exceptionFolderPath)
        {

            logsPath = LogFactory.TryGetCurrentLogsPath();
            SubscribeException();
            this.exceptionFolderPath = exceptionFolderPath;
            viewerThread = new Thread(() => ThreadHandler(restartCommand));
            // WPF windows need an STA thread; as a background thread, it does not keep the process
            // alive by itself.
            viewerThread.SetApartmentState(ApartmentState.STA);
            viewerThread.Name = "ExceptionHandlerThread";
            viewerThread.IsBackground = true;
            viewerThread.Start();
        }

        private static bool IsMainWindowAlive
        {
            // MainWindow belongs to the UI thread, so it is read through that thread's dispatcher;
            // this blocks the viewer until the UI thread runs the check.
            get { return Dispatcher.Invoke(() => Application.Current.MainWindow != null); }
        }

        public void ProcessException(Exception e)
        {
            HandleException(e.Message, e.ToString());
        }

        public void RegisterFilter(Predicate<Exception> filter)
        {
            predicates.Add(filter);
        }

        private void SubscribeException()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                logger.Error(e.ExceptionObject.ToString());
                // Here the full text serves as both the message and the detail, and no filter is
                // consulted.
                HandleException(e.ExceptionObject.ToString(),e.ExceptionObject.ToString());
            };

            Application.Current.DispatcherUnhandledException += (s, e) =>
                                                          {
                                                              logger.Error(e.Exception.ToString());
                                                              if (!SkipException(e.Exception))
                                                              {
                                                                  HandleException(e.Exception.Message, e.Exception.ToString());
                                                              }

                                                              // This is set even when a filter skipped the
                                                              // exception, so every dispatcher exception is
                                                              // swallowed instead of being passed on as unhandled.
                                                              e.Handled = true;
                                                          };

            TaskScheduler.UnobservedTaskException += (s, e) =>
                                                     {
                                                         logger.Error(e.Exception.ToString());
                                                         if (!SkipException(e.Exception))
                                                         {
                                                             HandleException(e.Exception.Message, e.Exception.ToString());
                                                         }

                                                         e.SetObserved();
                                                     };
        }

        private void HandleException(string message, string ex)
        {
            // A dialog is shown only when the viewer is blocked waiting and idle. Exceptions
            // arriving while a dialog is open show no dialog. Exceptions from ProcessException are
            // neither logged nor filtered.
            // The lock and isRunning keep an exception on another thread from overwriting the text.
            lock (handleLock)
            {
                if (viewerThread.ThreadState.HasFlag(ThreadState.WaitSleepJoin) && !isRunning)
                {
                    isRunning = true;
                    this.message = message;
                    this.ex = ex;
                    ExceptionResetEvent.Set();
                }
            }
        }

        private bool SkipException(Exception ex)
        {
            // Any predicate that returns true skips the exception; with no filters registered,
            // nothing is skipped.
            foreach (var predicate in predicates)
            {
                if (predicate(ex))
                {
                    return true;
                }
            }

            return false;
        }

        private void ThreadHandler(ICommand restartCommand)
        {
            exceptionHandlerManager = new ExceptionHandlerManager{RestartCommand = restartCommand};

            do
            {
                ExceptionResetEvent.WaitOne();
                isRunning = true;
                // A new GUID per report gives each log copy its own folder, so copies never
                // collide.
                var exceptionLogCopyPath = Path.Combine(exceptionFolderPath, $"exceptionFolder_{Guid.NewGuid()}");
                try
                {
                    try
                    {
                        CopyLogs(exceptionLogCopyPath);
                    }
                    catch (Exception e)
                    {
                        // A failed copy, such as a locked log file, is logged and the dialog still
                        // shows; it must not end the process from this thread.
                        logger.Error(e.ToString());
                    }
                    finally
                    {
                        // This runs on the viewer thread, so the modal dialog blocks only this
                        // loop and not the UI thread.
                        exceptionHandlerManager.ShowDialog(this.message, this.ex, out var userDesc, out var summary);
                    }
                }
                finally
                {
                    // The log copy is removed after the dialog closes, even if it threw. isRunning
                    // is cleared last, so a new exception is accepted only after cleanup.
                    if (Directory.Exists(exceptionLogCopyPath))
                    {
                        Directory.Delete(exceptionLogCopyPath, true);
                    }
                    isRunning = false;
                }
            } while (IsMainWindowAlive);

            // This is reached after a dialog closes with no main window left; shutdown has to run
            // on the UI thread, which is why Dispatcher.Invoke is used.
            Dispatcher.Invoke(() => Application.Current.Shutdown());
        }
        
        private void CopyLogs(string copyPath)
        {
            // Flushing first puts buffered entries, such as the error the event handler just
            // logged, on disk before they are copied.
            LogFactory.Flush();
            if (logsPath != string.Empty)
            {
                FileExtension.CopyDirectory(logsPath, copyPath);
            }
        }
    }
}
