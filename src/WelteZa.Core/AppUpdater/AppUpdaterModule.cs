using Prism.Ioc;
using Prism.Modularity;

namespace WelteZa.AppUpdater
{
    /// <summary>
    /// The program's updater module; no update server is reachable here, so it registers nothing.
    /// </summary>
    public class AppUpdaterModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
