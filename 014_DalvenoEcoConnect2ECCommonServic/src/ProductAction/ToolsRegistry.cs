/*
 * Keeps an ordered list of IToolProvider instances, appends a provider on Add and finds one by its
 * SettingsKey. The list itself is exposed and can be replaced through the setter.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dalveno.EcoConnect2.ECCommonServices.ProductAction
{
    /// <summary>
    /// This class is a collection of tool providers.  As such it is not a 'registry' in the sense that whilst there is
    /// only one registry for the def. So the name here is simply for semantic contextualising.
    /// </summary>
    public class ToolsRegistry
    {
        #region Public API

        public List<IToolProvider> RegisteredTools
        {
            get { return _registeredTools; }
            set { _registeredTools = value; }
        }

        public void Add(IToolProvider tool)
        {
            // No check for null or duplicates is made. Adding two providers with the same key
            // makes GetByKey throw InvalidOperationException from SingleOrDefault.
            _registeredTools.Add(tool);
        }

        public IToolProvider GetByKey(string key)
        {
            return _registeredTools.SingleOrDefault(p => p.SettingsKey.Equals(key));            
        }

        #endregion

        #region Member variables

        private List<IToolProvider> _registeredTools = new List<IToolProvider>();

        #endregion
    }
}
