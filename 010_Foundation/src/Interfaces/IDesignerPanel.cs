/*
 * Declares a control panel designer that combines clipboard, grouping, ordering, alignment,
 * sizing, spacing, readdressing, launch and selection contracts with a window view model. It holds
 * a label, a panel type, a System.ComponentModel.Design host, a panel name and the FormId of the
 * panel being designed.
 */
using System;
using System.ComponentModel.Design;
using Caliburn.Micro;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IDesignerPanel : IClipboardCommands, IGroup, IEdit, IDelete, IDuplicate, IClipboardVisual, IOrder,
        IEditParameters, IAlign, ISize, ISpace, IReaddress, IThinkICan, IImportFromClipboard, ILaunch, IHaveSelectedItems, IInsertControls, IGuardClipboardCommands, IDontKnowMyRemote, IHaveCCPDesignerVisibilityInfo, IWindowViewModel, IDisposable, IKeepRibbonLogicElsewhere
    {
        string Label { get; set; }
        CustomPanelTypes PanelType { get; set; }

        IDesignerHost Host { get; }

        string CustomPanelNameWithUpdate { get; set; }

        FormId FormIdOfPanelBeingDesigned { get; }

        /// <summary>
        /// Raised when the selection changes which of the commands below can run.
        /// </summary>
        event EventHandler PossibleCommandsChanged;

        /// <summary>
        /// Each Can method answers for the current selection, so callers ask again after
        /// PossibleCommandsChanged is raised.
        /// </summary>
        bool CanGroupControls();
        bool CanUngroupControls();
        bool CanCopyVisual();
        bool CanPasteVisual();
        bool CanAlign();
        bool CanAlignMultiple();
        bool CanSpace();
        bool CanOrder();
        bool CanReaddressControls();
    }
}
