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
		IEnumerable<ModuleInfo> Modules { get; }
		IModuleCatalog AddModule(ModuleInfo moduleInfo);
	}

	/// <summary>
	/// The modules added, in order; the application registers and initializes each one after those
	/// that it depends on.
	/// </summary>
	public class ModuleCatalog : IModuleCatalog
	{
		private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

		public IEnumerable<ModuleInfo> Modules => modules;

		public IModuleCatalog AddModule(ModuleInfo moduleInfo)
		{
			modules.Add(moduleInfo);
			return this;
		}

		internal IEnumerable<ModuleInfo> Ordered()
		{
			var done = new List<ModuleInfo>();
			void Visit(ModuleInfo info)
			{
				if(done.Contains(info))
					return;
				foreach(var name in info.DependsOn)
					Visit(modules.First(x => x.ModuleName == name));
				done.Add(info);
			}
			modules.ForEach(Visit);
			return done;
		}
	}
}
