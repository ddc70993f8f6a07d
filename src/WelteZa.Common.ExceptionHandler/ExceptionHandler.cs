/*
 * Static entry point to one shared ExceptionHandlerService. RegisterHandler must run first,
 * because filters and manual reports are silently dropped while no service exists.
 */
using System;
using System.Windows.Input;

namespace WelteZa.Common.ExceptionHandler
{
        public static class ExceptionHandler
    {
        private static ExceptionHandlerService handler;

        public static void RegisterHandler(ICommand restartCommand, string exceptionFolderPath)
        {
            // Later calls are ignored, even with a different command or folder, so only the first
            // registration's arguments take effect.
            if (handler == null)
            {
                handler = new ExceptionHandlerService(restartCommand, exceptionFolderPath);
            }
        }

        public static void RegisterFilter(Predicate<Exception> filter)
        {
            handler?.RegisterFilter(filter);
        }

        public static void ProccessException(Exception ex)
        {
            handler?.ProcessException(ex);
        }
    }
}
