/*
 * Appends to FileList every file under a directory tree whose name, not its path, matches a
 * case-insensitive regular expression. Repeated WalkDirectory calls keep appending, so a file
 * walked twice is listed twice.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Collects the files under a directory, its subdirectories included, whose names match a
    /// regular expression.
    /// </summary>
    public class DirectoryFileScanner
    {
        private readonly Regex _pattern;

        public DirectoryFileScanner(string pattern)
        {
            _pattern = new Regex(pattern, RegexOptions.IgnoreCase);
            FileList = new List<FileInfo>();
        }

        public List<FileInfo> FileList { get; private set; }

        public void WalkDirectory(string path)
        {
            var directory = new DirectoryInfo(path);
            // A missing directory leaves FileList as it was.
            if (!directory.Exists)
            {
                return;
            }
            foreach (FileInfo file in directory.GetFiles("*", SearchOption.AllDirectories))
            {
                if (_pattern.IsMatch(file.Name))
                {
                    FileList.Add(file);
                }
            }
        }
    }
}
