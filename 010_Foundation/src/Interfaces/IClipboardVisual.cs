/*
 * Copy and paste of a visual.
 */
namespace Foundation.Interfaces
{
    public interface IClipboardVisual
    {
        void CopyVisual();
        void PasteVisual();
    }
}
