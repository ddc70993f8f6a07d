using Prism.Ioc;
using Prism.Modularity;

using WelteZa.Logger;

namespace WelteZa.Logging
{
    /// <summary>
    /// Prepares the log before the other modules write to it.
    /// </summary>
    public class LoggingModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Creates the logs folder, so the first line of the start is written.
            LogFactory.TryGetCurrentLogsPath();
        }
    }
}
