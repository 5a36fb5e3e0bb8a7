using System;
using System.Linq;
using Utilities;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Controls;
using Foundation.Interfaces.Panels;
using Foundation;
using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// Interface for window manager. The window manager is responsible
    /// for displaying form tabs on the main UI. This is the old style
    /// window manger based on a tabbed document UI.
    /// </summary>
    public interface ILegacyWindowManager : IDisposable, IAdvancedHostForm, ISimpleFormHost, IDisplayPanel
    {
        /// <summary>
        /// Gets form count.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Enables close VV's after UI is loaded - special case.
        /// </summary>
        void EnableCloseVVs();

        /// <summary>
        /// Allows zero venue views.
        /// </summary>
        bool AllowZeroVenueViews { get; set; }

        /// <summary>
        /// If a form/formpane exists.
        /// </summary>
        /// <param name="formPane"></param>
        /// <returns></returns>
        bool Contains(IFormPane formPane);

        /// <summary>
        /// If a form/formpane exists.
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        bool Contains(FormId formId);

        /// <summary>
        /// Clears the window manager of all forms.
        /// </summary>
        void Clear();

        /// <summary>
        /// Load a designer
        /// </summary>
        /// <param name="designer">Control panel designer to load.</param>
        /// <param name="activate">Activate on open.</param>
        void HostCCPDesigner(ControlPanelForm designer, bool activate);

        /// <summary>
        /// Used for displaying a custom panel based on a supplied panel name
        /// </summary>
        /// <param name="panelName">Name of the panel.</param>
        void DisplayCustomPanel(string panelName);

        /// <summary>
        /// Displays a form object based on a form id and a form type.
        /// </summary>
        /// <param name="formToDisplay">FormID object.</param>
        /// <param name="dockOverride">RESERVED</param>
        void DisplayPanel(FormProxy formToDisplay, bool dockOverride);

        /// <summary>
        /// Displays a form object based on a form id and a form type.
        /// </summary>
        /// <param name="formProxy">FormID object.</param>
        /// <param name="formStateOverride">Form state override.</param>
        void DisplayForm(FormProxy formProxy, FormStates formStateOverride);

        /// <summary>
        /// Finds a form pane.
        /// </summary>
        /// <param name="formPane"></param>
        /// <returns></returns>
        IFormPane Find(IFormPane formPane);

        /// <summary>
        /// Visitor support.
        /// </summary>
        /// <param name="visitor"></param>
        void Accept(IFormPaneVisitor visitor);

        /// <summary>
        /// This instantiates the appropriate from proxy.
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="formType"></param>
        /// <returns></returns>
        FormProxy FormProxyFactory(FormId formId, FormTypes formType);

        /// <summary>
        /// The currently selected tab item.
        /// </summary>
        object SelectedTabItem
        {
            // Typed as object, so callers must cast the result to the tab item type the window
            // manager uses.
            get;
            // Assigning a tab item here changes which tab is the current selection.
            set;
        }

        /// <summary>
        /// Gets the active control panel.
        /// </summary>
        /// <param name="customPanelId">Panel to find.</param>
        /// <returns>Panel/Null.</returns>
        TeltaNexFormBase GetActivatedPanel(FormId customPanelId);

        /// <summary>
        /// Closes all tabs.
        /// </summary>
        void CloseAllTabs(bool closeVenueViews);

        /// <summary>
        /// Hides venue views (used for clear operation).
        /// </summary>
        void HideVenueViews();

        /// <summary>
        /// Shows venue views (when finished with clear operation.) In the case
        /// where there are no device tabs we must close the venue views.
        /// </summary>
        void ShowVenueViews();

        /// <summary>
        /// Captures or releases the device changed event.
        /// </summary>
        /// <param name="ncm">Node collection manager.</param>
        /// <param name="capture">true to capture, false to release.</param>
        void CaptureDeviceChangedEvent(NodeCollectionManager ncm, bool capture);
    }
}
