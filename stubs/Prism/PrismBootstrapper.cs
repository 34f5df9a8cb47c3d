// Stand-in for Prism's Unity bootstrapper (Prism.Unity.PrismBootstrapper): builds the container,
// the module catalog and the shell, shows the shell and initialises the catalogued modules.
using System;
using System.Windows;
using Prism.Ioc;
using Prism.Modularity;

namespace Prism.Unity
{
    public abstract class PrismBootstrapper
    {
        private UnityContainerExtension _container;

        protected IContainerProvider Container => _container;

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract DependencyObject CreateShell();

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        public void Run()
        {
            _container = new UnityContainerExtension();
            var catalog = new ModuleCatalog();
            RegisterTypes(_container);
            ConfigureModuleCatalog(catalog);

            // The shell is shown before the modules are initialised, whereas Prism shows it only
            // after initialising the modules.
            if (CreateShell() is Window shell)
            {
                Application.Current.MainWindow = shell;
                shell.Show();
            }

            catalog.Initialize();
            foreach (var info in catalog.Modules)
            {
                var module = (IModule)_container.Resolve(Type.GetType(info.ModuleType, true));
                module.RegisterTypes(_container);
                module.OnInitialized(_container);
            }
        }
    }
}
