// Stand-in for Prism's container abstractions (Prism.Ioc), backed by a Unity container.
using System;
using Unity;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }

    /// <summary>
    /// Both faces of the one Unity container that the bootstrapper creates.
    /// </summary>
    internal class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly IUnityContainer _container = new UnityContainer();

        public object Resolve(Type type)
        {
            return _container.Resolve(type);
        }
    }
}
