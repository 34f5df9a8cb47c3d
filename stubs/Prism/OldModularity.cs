// Stand-in for the older Prism module catalog names (Microsoft.Practices.Prism.Modularity),
// as far as 010's adaptor uses them: a catalog that finds modules in the assemblies of a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public class ModuleInfo
    {
        /// <summary>Assembly-qualified name of the module's type.</summary>
        public string ModuleType { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void Initialize();
    }

    public class DirectoryModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> _modules = new List<ModuleInfo>();

        public string ModulePath { get; set; }

        public IEnumerable<ModuleInfo> Modules => _modules;

        /// <summary>
        /// Lists every public concrete IModule type in the .dll files of ModulePath; files that are
        /// not loadable .NET assemblies, and types whose own references don't load, are skipped.
        /// </summary>
        public void Initialize()
        {
            _modules.Clear();
            foreach (var file in Directory.GetFiles(ModulePath, "*.dll"))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types;
                }
                catch (Exception ex) when (ex is BadImageFormatException || ex is FileLoadException
                                           || ex is TypeLoadException || ex is FileNotFoundException)
                {
                    continue;
                }
                _modules.AddRange(types.Where(t => t != null && t.IsPublic && t.IsClass && !t.IsAbstract && typeof(IModule).IsAssignableFrom(t))
                    .Select(t => new ModuleInfo { ModuleType = t.AssemblyQualifiedName }));
            }
        }
    }
}
