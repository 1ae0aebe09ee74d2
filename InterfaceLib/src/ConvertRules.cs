/*
 * A process-wide registry that maps a name to a convertor. Convertors are registered with Add,
 * looked up with GetConvertor, and removed all at once with Clear. Every caller shares the same
 * static dictionary.
 */
using System.Collections.Generic;

namespace InterfaceLib
{
    public class ConvertRules
    {
        private static Dictionary<string, IXConvertorBase> _dicConvertors = new Dictionary<string, IXConvertorBase>();
        public static void Add(string name, IXConvertorBase convertor)
        {
            // Dictionary.Add throws ArgumentException if the name is already registered, so a name
            // must be registered only once unless Clear is called first.
            _dicConvertors.Add(name, convertor);
        }

        public static void Clear()
        {
            _dicConvertors.Clear();
        }
        /// <summary>
        /// Returns null for a name that is not registered, so callers must check for null before
        /// using the result.
        /// </summary>
        public static IXConvertorBase GetConvertor(string name)
        {
            if (_dicConvertors.ContainsKey(name))
            {
                return _dicConvertors[name];
            }
            return null;
        }

    }
}
