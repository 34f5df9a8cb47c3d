/*
 * A string-keyed store of template substitution values, backed by a Dictionary. AddParameter
 * throws on a repeated key and FindParameter throws on a missing one, so callers check
 * HasParameter first.
 */
using System.Collections.Generic;

namespace ChartViewer.Preprocessor
{
    public class ParameterPackage
    {
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

        public void AddParameter(string key, string value)
        {
            _parameters.Add(key, value);
        }

        public bool HasParameter(string key)
        {
            return _parameters.ContainsKey(key);
        }

        public string FindParameter(string key)
        {
            return _parameters[key];
        }
    }
}
