using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Foundation
{
    /// <summary>
    /// Loads the device libraries the products name, each once; a library already loaded (the
    /// program itself for its own devices) is handed back as it is.
    /// </summary>
    public static class AssemblyLoader
    {
        private static readonly Dictionary<string, Assembly> _loaded = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

        public static Assembly GetAssembly(string fileName)
        {
            lock (_loaded)
            {
                Assembly assembly;
                if (!_loaded.TryGetValue(fileName, out assembly))
                {
                    assembly = AppDomain.CurrentDomain.GetAssemblies()
                        .FirstOrDefault(a => !a.IsDynamic && string.Equals(a.Location, fileName, StringComparison.OrdinalIgnoreCase))
                        ?? Assembly.LoadFrom(fileName);
                    _loaded[fileName] = assembly;
                }
                return assembly;
            }
        }
    }
}
