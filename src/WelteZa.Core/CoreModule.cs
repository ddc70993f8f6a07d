using Prism.Ioc;
using Prism.Modularity;

using WelteZa.Common.Services;

namespace WelteZa.Core
{
    /// <summary>
    /// Registers the shell's layout service, which the other modules register their tab types with.
    /// </summary>
    public class CoreModule : IModule
    {
        private const string ExceptionFolderName = "exceptions";

        /// <summary>
        /// The folder of the error reports, in the data folder.
        /// </summary>
        public static string ExceptionFolderPath => FileServiceManager.Default.GetFilePath(ExceptionFolderName);

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One instance serves both interfaces, so the tabs that modules add are the ones the
            // layout saves.
            var layoutService = new LayoutService();
            containerRegistry.RegisterInstance(layoutService);
            containerRegistry.RegisterInstance<ILayoutService>(layoutService);
            containerRegistry.RegisterInstance<IApplicationTabProvider>(layoutService);
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
