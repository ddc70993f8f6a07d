using Prism.Ioc;
using Prism.Modularity;

namespace WelteZa.AppCloseNotifications
{
    /// <summary>
    /// The module of the notices shown when the program closes; the program registers it only.
    /// </summary>
    public class AppCloseNotificationsModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
