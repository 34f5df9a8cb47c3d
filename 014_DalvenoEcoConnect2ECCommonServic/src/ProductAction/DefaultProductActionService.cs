/*
 * Maps product class names to viewer modules and user actions, and opens products in the
 * workspace. Modules call RegisterProductClass to store a class, its icon, its actions and its
 * IProductViewerModule in a ProductActionRegistry. ExecuteAction looks up that module, asks it for
 * a state string, and passes class, state and initial name to the IWorkspaceManager taken from the
 * service locator. Tool providers are kept apart in a ToolsRegistry, and ClearService empties both
 * registries.
 */
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    public class DefaultProductActionService : IProductActionService
    {
        #region IProductActionService

        /// <summary>
        /// Always asks the module for a fresh state and passes isActiveDocument through. An unknown
        /// class, a throwing module or a failing workspace manager all land in the catch and return
        /// false, so the caller learns nothing about the cause.
        /// </summary>
        public bool ExecuteAction(ProductActionItem actionItem, bool isActiveDocument)
        {
            try
            {
                var state = GetViewerModuleForClass(actionItem.Action.ProductClass).BuildNewInstanceState(actionItem);
                var workspaceManager = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
                workspaceManager.OpenNewProductView(actionItem.Action.ProductClass, state, actionItem.InitialName, isActiveDocument);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool ExecuteAction(ProductActionItem actionItem, string state)
        {
            try
            {
                var newState = state;

                var viewerModule = GetViewerModuleForClass(actionItem.Action.ProductClass);

                // Whitespace-only state counts as no state, so it gets a new instance state
                // instead of being handed to BuildReconstitudedInstanceState.
                if (string.IsNullOrWhiteSpace(newState))
                {
                    newState = viewerModule.BuildNewInstanceState(actionItem);
                }
                else
                {
                    newState = viewerModule.BuildReconstitudedInstanceState(actionItem, state);
                }

                var workspaceManager = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
                // Unlike the other overload, this one always opens the view as the active
                // document.
                workspaceManager.OpenNewProductView(actionItem.Action.ProductClass, newState, actionItem.InitialName, true);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// AddRange copies the caller's list into the entry's own list, so later edits to that list
        /// do not reach the registry, and a null actions list throws ArgumentNullException. A class
        /// registered twice keeps its first entry, because AddEntry ignores duplicates.
        /// </summary>
        public void RegisterProductClass(string productClass, string classIconSource, List<ProductAction> actions, IProductViewerModule viewFactory)
        {
            var newEntry = new ProductClassRegistryEntry()
            {
                ProductClass = productClass,
                ClassIconSource = classIconSource,
                ViewFactory = viewFactory
            };

            newEntry.Actions.AddRange(actions);
            _registry.AddEntry(newEntry);
        }

        public IProductViewerModule GetViewerModuleForClass(string productClass)
        {
            // Find already throws for an empty or unregistered class. The throw in this method is
            // therefore reached when an entry was registered with a null view factory.
            var entry = _registry.Find(productClass);

            if (entry == null || entry.ViewFactory == null)
            {
                throw new Exception("Viewer for class " + productClass + " not found.");
            }

            return entry.ViewFactory;
        }

        public void RegisterToolProvider(IToolProvider provider)
        {
            _toolsRegistry.Add(provider);
        }

        /// <summary>
        /// Both collections are emptied in place. A list that AllTools returned earlier is the same
        /// object, so anyone holding it sees it become empty.
        /// </summary>
        public void ClearService()
        {
            _registry.Clear();
            _toolsRegistry.RegisteredTools.Clear();
        }

        public List<string> GetRegisteredClasses()
        {
            return _registry.GetRegisteredClasses();
        }

        public List<ProductAction> GetProductClassActions(string productClass)
        {
            try
            {
                var entry = _registry.Find(productClass);
                if (entry == null)
                {
                    throw new Exception("Product class not found.");
                }
                // Returns the registry's own list, not a copy, so a caller that edits it changes
                // the actions that every later caller sees.
                return entry.Actions;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not find product actions for class.", ex);
            }
        }

        public string GetProductClassIconSource(string productClass)
        {
            try
            {
                var entry = _registry.Find(productClass);
                if (entry == null)
                {
                    throw new Exception("Product class not found.");
                }
                return entry.ClassIconSource;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not find product actions for class.", ex);
            }
        }

        public List<IToolProvider> AllTools()
        {
            if (_toolsRegistry != null && _toolsRegistry.RegisteredTools != null)
            {
                return _toolsRegistry.RegisteredTools;
            }

            return new List<IToolProvider>();
        }

        public IToolProvider ToolByKey(string key)
        {
            if (_toolsRegistry != null && _toolsRegistry.RegisteredTools != null)
            {
                // SingleOrDefault returns null when no tool has the key and throws
                // InvalidOperationException when two do. A provider with a null SettingsKey throws
                // NullReferenceException if the search reaches it.
                return _toolsRegistry.RegisteredTools.SingleOrDefault(p => p.SettingsKey.Equals(key));
            }

            throw new Exception("Tool class handler not found.");
        }

        #endregion

        #region Member variables

        private readonly ProductActionRegistry _registry = new ProductActionRegistry();

        private readonly ToolsRegistry _toolsRegistry = new ToolsRegistry();

        #endregion
    }
}
