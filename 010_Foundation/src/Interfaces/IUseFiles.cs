using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// An object whose state is kept in files; FilePaths lists them.
    /// </summary>
    public interface IUseFiles
    {
        IEnumerable<string> FilePaths { get; }
    }
}
