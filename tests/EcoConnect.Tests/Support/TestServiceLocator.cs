// Test support: backs ServiceLocator.Current (CommonServiceLocator 1.0) with registered instances;
// unregistered types give null, as the desktop's locator adapter does.
using Microsoft.Practices.ServiceLocation;

namespace EcoConnect.Tests.Support;

public sealed class TestServiceLocator : ServiceLocatorImplBase
{
    private static readonly TestServiceLocator Instance = new();
    private readonly Dictionary<Type, object> _instances = new();

    public static void Register<T>(T instance)
    {
        lock (Instance._instances)
            Instance._instances[typeof(T)] = instance;
        ServiceLocator.SetLocatorProvider(() => Instance);
    }

    protected override object DoGetInstance(Type serviceType, string key)
    {
        lock (_instances)
            return _instances.TryGetValue(serviceType, out var instance) ? instance : null;
    }

    protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
    {
        var instance = DoGetInstance(serviceType, null);
        return instance == null ? Array.Empty<object>() : new[] { instance };
    }
}
