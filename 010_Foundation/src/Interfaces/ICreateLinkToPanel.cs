using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Opens the dialog that links a custom panel to one of the other panels of the gallery.
    /// </summary>
    public interface ICreateLinkToPanel
    {
        void Launch(IGalleryHandle panel, IEnumerable<IGalleryItemModel> otherPanels);
    }
}
