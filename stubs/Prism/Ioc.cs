// Stand-in for Prism (not served): the container interfaces the program calls, handing on to Unity.
using Unity;

namespace Prism.Ioc
{
	public interface IContainerProvider
	{
		T Resolve<T>();
	}

	public interface IContainerRegistry
	{
		IContainerRegistry RegisterSingleton<T>();
		IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
		IContainerRegistry RegisterInstance<T>(T instance);
	}
}

namespace Prism.Unity
{
	using Prism.Ioc;

	/// <summary>
	/// Both container roles over one Unity container.
	/// </summary>
	public class UnityContainerExtension : IContainerProvider, IContainerRegistry
	{
		public UnityContainerExtension()
		{
			Instance.RegisterInstance<IContainerProvider>(this);
		}

		public IUnityContainer Instance { get; } = new UnityContainer();

		public T Resolve<T>() => Instance.Resolve<T>();

		public IContainerRegistry RegisterSingleton<T>()
		{
			Instance.RegisterSingleton<T>();
			return this;
		}

		public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
		{
			Instance.RegisterSingleton<TFrom, TTo>();
			return this;
		}

		public IContainerRegistry RegisterInstance<T>(T instance)
		{
			Instance.RegisterInstance(instance);
			return this;
		}
	}
}
