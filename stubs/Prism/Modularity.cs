// Stand-in for Prism (not served): module types the program calls.
using System.Collections.ObjectModel;
using Prism.Ioc;

namespace Prism.Modularity
{
	public interface IModule
	{
		void RegisterTypes(IContainerRegistry containerRegistry);
		void OnInitialized(IContainerProvider containerProvider);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ModuleAttribute : Attribute
	{
		public string? ModuleName { get; set; }
	}

	public class ModuleInfo
	{
		public string ModuleName { get; set; } = string.Empty;
		public string ModuleType { get; set; } = string.Empty;
		public Collection<string> DependsOn { get; set; } = new Collection<string>();
	}

	public interface IModuleCatalog
	{
	}

	/// <summary>
	/// The program registers and initializes its modules itself, so the catalog stays empty.
	/// </summary>
	public class ModuleCatalog : IModuleCatalog
	{
	}
}
