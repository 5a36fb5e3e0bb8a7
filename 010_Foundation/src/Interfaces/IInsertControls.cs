using System.Drawing.Design;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A surface that takes controls chosen from the toolbox.
    /// </summary>
    public interface IInsertControls
    {
        void AcceptControlForInsertion(ToolboxItem type);
    }
}
