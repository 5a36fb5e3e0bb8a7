using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Drawing;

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
        /// The image embedded in the assembly under the given name (or a path ending in it, e.g.
        /// "devices\amp.png" finds "Some.Namespace.amp.png"); null where it holds none.
        /// </summary>
        public static Image GetImageFromAssembly(Assembly assembly, string imageName)
        {
            if (assembly == null || string.IsNullOrEmpty(imageName)) return null;
            string fileName = imageName.Substring(imageName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            string resource = assembly.GetManifestResourceNames().FirstOrDefault(r =>
                string.Equals(r, imageName, StringComparison.OrdinalIgnoreCase)
                || r.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase));
            if (resource == null) return null;
            // The bitmap is copied so it stays valid once the stream is closed.
            using (var stream = assembly.GetManifestResourceStream(resource))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }
    }
}
