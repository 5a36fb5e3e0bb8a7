/*
 * Creates, finds, recreates, duplicates and releases designer control panels, each identified by a
 * FormId, and launches device panels. The create methods hand the new panel's FormId back through
 * an out parameter, and callers use that ID with the get, recreate, duplicate and release methods.
 * The creation source differs by overload: a panel type, a gallery handle, a stream or a device
 * node.
 */
using System.Collections.Generic;
using Foundation.Interfaces.Panels;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IControlPanelFactory : ISimpleFormHost// ordinary IDeviceControlPanels + CustomControlDesignerViewModels
    {
        void LaunchDevicePanel(IVenueDevice model, bool isModalPanel = false);
        IDesignerPanel CreateDesignerControlPanel(out FormId formId, CustomPanelTypes panelType = CustomPanelTypes.Standard);
        IDesignerPanel CreateDeviceDesignerControlPanel(out FormId formId, IGalleryHandle galleryHandle, CustomPanelTypes panelType = CustomPanelTypes.Standard);
        IDesignerPanel CreateDesignerControlPanel(out FormId formId, System.IO.Stream panelStream);
        IDesignerPanel RecreateDesignerControlPanel(FormId formId);
        IDesignerPanel GetDesignerControlPanel(FormId formId);
        IDesignerPanel DuplicateDesignerPanel(FormId oldformId, out FormId newformId);
        void ReleaseControlPanel(FormId formId, bool undoable);
        /// <summary>
        /// oldFormId defaults to null, so callers with no earlier panel ID can leave it out; the
        /// same holds for CreateAndAddControlPanel.
        /// </summary>
        IDesignerPanel CreateDeviceDefaultControlPanel(out FormId formId, IWirableNode soundwebLondonNode, FormId oldFormId = null);
        ICustomControlPanel CreateAndAddControlPanel(IWirableObject wirableObject, FormId oldFormId = null);
        /// <summary>
        /// Takes every room combine that references the room model, so one panel covers all of them
        /// for that room.
        /// </summary>
        IHProFormBase CreateConglomerateRoomCombinePanel(ISet<IRoomCombine> roomCombinesThatReferenceTheRoomModel, IRoomModel roomModel, FormId formId);
    }
}
