using System.IO;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A cursor loaded from a resource of this assembly by its full name; the default cursor
    /// where the resource is not there.
    /// </summary>
    public class ResCursor
    {
        public ResCursor(string resourceName)
        {
            Stream stream = typeof(ResCursor).Assembly.GetManifestResourceStream(resourceName);
            Cursor = stream == null ? Cursors.Default : new Cursor(stream);
        }

        public Cursor Cursor { get; private set; }
    }
}
