// Stand-in for Prism (not served): the application start the program calls.
using System.Windows;
using System.Windows.Markup;
using Prism.Ioc;
using Prism.Modularity;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]

namespace Prism.Unity
{
	/// <summary>
	/// On startup: the container, RegisterTypes, the module catalog, then Initialize, which creates
	/// and shows the shell.
	/// </summary>
	public abstract class PrismApplication : Application
	{
		private readonly UnityContainerExtension container = new UnityContainerExtension();

		public IContainerProvider Container => container;

		protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

		protected abstract Window CreateShell();

		protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			RegisterTypes(container);
			CreateModuleCatalog();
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
		}
	}
}
