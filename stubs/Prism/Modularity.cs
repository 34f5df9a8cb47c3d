// Stand-in for Prism's module catalog (Prism.Modularity): modules listed in order by type.
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public interface IModuleInfo
    {
        /// <summary>Assembly-qualified name of the module's type.</summary>
        string ModuleType { get; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<IModuleInfo> Modules { get; }

        IModuleCatalog AddModule(IModuleInfo moduleInfo);

        void Initialize();
    }

    public class ModuleInfo : IModuleInfo
    {
        public ModuleInfo(Type moduleType)
        {
            ModuleType = moduleType.AssemblyQualifiedName;
        }

        public string ModuleType { get; }
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<IModuleInfo> _modules = new List<IModuleInfo>();

        public IEnumerable<IModuleInfo> Modules => _modules;

        public IModuleCatalog AddModule(IModuleInfo moduleInfo)
        {
            // The same module can be added twice and is then initialised twice, whereas Prism's
            // catalog rejects duplicate modules when it is validated.
            _modules.Add(moduleInfo);
            return this;
        }

        /// <summary>Modules are listed in code, so there is nothing to discover.</summary>
        public void Initialize()
        {
        }
    }

    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog) where T : IModule
        {
            return catalog.AddModule(new ModuleInfo(typeof(T)));
        }
    }
}
