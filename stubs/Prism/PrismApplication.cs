// Stand-in for Prism (not served): the application start the program calls.
using System.Windows;
using System.Windows.Markup;
using Prism.Ioc;
using Prism.Modularity;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]

namespace Prism.Unity
{
	/// <summary>
	/// On startup: the container, RegisterTypes, the module catalog's modules registered, then
	/// Initialize, which creates and shows the shell and initializes the modules.
	/// </summary>
	public abstract class PrismApplication : Application
	{
		private readonly UnityContainerExtension container = new UnityContainerExtension();
		private IModuleCatalog moduleCatalog = null!;
		private List<IModule>? modules;

		public IContainerProvider Container => container;

		protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

		protected abstract Window CreateShell();

		protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			RegisterTypes(container);
			moduleCatalog = CreateModuleCatalog();
			foreach(var module in Modules())
				module.RegisterTypes(container);
			Initialize();
		}

		protected virtual void Initialize()
		{
			var shell = CreateShell();
			if(shell != null)
			{
				MainWindow = shell;
				shell.Show();
			}
			foreach(var module in Modules())
				module.OnInitialized(container);
		}

		private List<IModule> Modules()
		{
			var infos = moduleCatalog is ModuleCatalog catalog ? catalog.Ordered() : moduleCatalog.Modules;
			return modules ??= infos.Select(x => (IModule)Activator.CreateInstance(Type.GetType(x.ModuleType, true)!)!).ToList();
		}
	}
}
