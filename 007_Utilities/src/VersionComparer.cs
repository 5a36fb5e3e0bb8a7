using System;
using System.Collections;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// Orders the folders of installed versions (each named by its version number, e.g.
    /// "...\2.1.0.5") from the oldest version to the newest. Folders whose name is no version come
    /// first, by name.
    /// </summary>
    public class VersionComparer : IComparer, IComparer<string>
    {
        public int Compare(object x, object y)
        {
            return Compare(x as string, y as string);
        }

        public int Compare(string x, string y)
        {
            Version vx = ParseVersion(x);
            Version vy = ParseVersion(y);
            if (vx != null && vy != null)
                return vx.CompareTo(vy);
            if (vx != null || vy != null)
                return vx == null ? -1 : 1;
            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }

        private static Version ParseVersion(string path)
        {
            if (path == null)
                return null;
            string trimmed = path.TrimEnd('\\', '/');
            string name = trimmed.Substring(trimmed.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            Version v;
            return Version.TryParse(name, out v) ? v : null;
        }
    }
}
