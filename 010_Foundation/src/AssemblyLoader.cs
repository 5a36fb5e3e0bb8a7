using System;
using System.Collections.Generic;
using System.Drawing;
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

        /// <summary>
        /// The image among the assembly's embedded resources that the name names (the resource name
        /// ends with it), or null when the assembly holds none.
        /// </summary>
        public static Image GetImageFromAssembly(Assembly assembly, string imageName)
        {
            if (string.IsNullOrEmpty(imageName)) return null;

            var resource = assembly.GetManifestResourceNames().FirstOrDefault(n =>
                string.Equals(n, imageName, StringComparison.OrdinalIgnoreCase) ||
                n.EndsWith("." + imageName, StringComparison.OrdinalIgnoreCase));
            if (resource == null) return null;

            using (var stream = assembly.GetManifestResourceStream(resource))
            using (var image = Image.FromStream(stream))
            {
                // A copy, as an image read from a stream needs the stream as long as it lives.
                return new Bitmap(image);
            }
        }
    }
}
