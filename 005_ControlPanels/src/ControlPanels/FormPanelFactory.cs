using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace ControlPanels
{
    public class FormPanelFactory : IPanelFactory
    {
        #region Members
        private readonly IAdvancedHostForm      _windowManager;
        private readonly IEventAggregator       _eventAggregator;
        private readonly IStateMachine          _stateMachine;
        
        #endregion Members

        #region Instance stuff
        public FormPanelFactory(IAdvancedHostForm wndMgr, IEventAggregator eventAggregator, IStateMachine stateMachine)
        {
            if (eventAggregator == null || wndMgr == null || stateMachine == null)
            {
                throw new ArgumentNullException("FormPanelFactory constructor");
            }
            _windowManager  = wndMgr;
            _eventAggregator = eventAggregator;
            _stateMachine    = stateMachine;
        }
        
        #endregion Instance stuff

        #region Public method
        /// <summary>
        /// This module differs from Teltanex Designer in that the form objects are produced from an external visitor pattern.
        /// The visitors differ from control panel to device to room, and so on.  The actual form factory shouldn't know
        /// about control panels, devices, or rooms.  It should only know about a Visitor that knows how to make factories of
        /// controls based on FormId.
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public FormProxy MakeFormProxy(FormId formId)
        {
            return MakeFormProxy(formId, FormTypes.StdForm);
        }

        /// <summary>
        /// This module differs from Teltanex Designer in that the form objects are produced from an external visitor pattern.
        /// The visitors differ from control panel to device to room, and so on.  The actual form factory shouldn't know
        /// about control panels, devices, or rooms.  It should only know about a Visitor that knows how to make factories of
        /// controls based on FormId.
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public FormProxy MakeFormProxy(FormId formId, FormTypes formType)
        {
            FormProxy formProxy = null;

            try
            {
                // A null formId yields null. Any exception is reported and also yields null, so
                // callers only ever see null on failure.
                if (formId == null) 
                    return null;

                // Node 0 means a panel; any other node is a device. For panels, vd selects the
                // kind: 0 is custom, 1 or 2 is master, 4 is room. Any other vd returns null.
                if (((IQNetAddress)formId).node == 0)
                {
                    // Panel launch
                    if (((IQNetAddress)formId).vd == 0)
                    {
                        formProxy = CustomPanelFactory(formId);
                    }
                    else if (((IQNetAddress)formId).vd == 1 ||
                                ((IQNetAddress)formId).vd == 2)
                    {
                        // Control and master panels
                        formProxy = MasterPanelFactory(formId);
                    }
                    else if (((IQNetAddress)formId).vd == 4)
                    {
                        // Room_Panels are a bit different in that the RoomFormFactory
                        // Requires a bit different information than the other types.
                        // So, there is a bit different code path there, that allows
                        // this modularity.
                        //
                        formProxy = RoomPanelPresenter.Instance.GetRoomPanelFormProxy(formId);
                    }
                }
                else
                {
                    // Device target by node
                    formProxy = DevicePanelFactory(formId, formType);
                }
            }
            catch (Exception e)
            {
                ExceptionTracker.Send(e);
                formProxy = null;
            }

            return formProxy;
        }

        #endregion Public method

        #region Panel proxy creation
        /// <summary>
        /// Obtain a reference to a master panel. It just loops through the list in the MasterControlPanelManager to 
        /// find a key that matches formId.  formID in this case would be a round trip copy of the formiD property from
        /// a FormProxy object.
        /// </summary>
        public FormProxy MasterPanelFactory(FormId formId)
        {
            var fp = MasterControlPanelManager.Instance.GetFormProxy(formId);
            return fp;
        }

        /// <summary>
        /// This gets a Form back for the custom panel and constructs a FormProxy object around it.
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public FormProxy CustomPanelFactory(FormId formId)
        {
            var cpf = GetOrCreateCustomPanel(formId);
            
            // A null form from GetOrCreateCustomPanel yields null, not a proxy.
            if (cpf == null)
                return null;
            var fp = new FormProxy(cpf, formId, new FormsAvailable(1), FormTypes.Custom);
            return fp;
        }

        #endregion Control panel proxy creation

        #region Shared methods
         /// <summary>
        /// Counts all controls in the form, including nested children.
        /// </summary>
        /// <param name="form">The form whose controls are counted.</param>
        private int ControlsInFormCount(Form form)
        {
            return GetAllControls(form).Count();
        }

        /// <summary>
        /// Recursive: each control's descendants come before the control itself. A form with two
        /// children, one of which has three children, counts 5.
        /// </summary>
        private IEnumerable<Control> GetAllControls(Control control)
        {
            var controls = control.Controls.Cast<Control>();

            return controls.SelectMany(ctrl => GetAllControls(ctrl))
                                      .Concat(controls);
        }

        #endregion Shared methods

        #region Support methods
        /// <summary>
        /// Get the CustomPanel whose title matches that of the
        /// formId passed, else create a new CustomControlPanel
        /// if it doesn't exist.  Returns null if not found.
        /// </summary>
        public Form GetOrCreateCustomPanel(FormId formId)
        {
            var customPanel = CustomPanelModel.Instance.GetCustomPanel(formId);

            // Only a stored panel whose FormId is the requested formId is built.
            if (customPanel != null && formId.Equals(customPanel.FormId))
            {
                // Create the CustomControlPanel that will be given to the customForm
                var customControlPanel   = new CustomControlPanel();                // New control panel should be based on old controlpanel...
                var sourcePanelBeingEdit = new ControlPanelForm(customPanel, true, _eventAggregator, _stateMachine);

                // Don't make child windows if the Virtual Machine is out of resources (ie, Free Memory ran out).
                if (!UserObjectInterop.HaveAvailableUserResources())
                    return null;

                // CopyForm may return null; that is passed on as null.
                customControlPanel = sourcePanelBeingEdit.CopyForm(customControlPanel, true);
                
                if (customControlPanel == null) 
                    return null;

                // With no preferences the panel floats. Tablet mode or docked panels force it to
                // dock; otherwise it keeps its default.
                if (TeltaNexApplication.Preferences == null)
                    customControlPanel.IsFloating = true;
                else
                    if (((IVenueViewPrefs)TeltaNexApplication.Preferences).TabletMode || ((IPanelPreferences)TeltaNexApplication.Preferences).DockPanels)
                        customControlPanel.IsFloating = false;

                // Once the control panel has been assembled by the winforms control model, reset the state info, as we aren't
                // persisting it.

                customPanel.PanelChanged = false;
                return customControlPanel;
            }

            return null;
        }

        private FormProxy DevicePanelFactory(FormId formId, FormTypes formType)
        {
            //  Device Panel Launch
            var nodeIndex = ((IQNetAddress)formId).node;
            var node = NodeCollectionManager.Instance.GetNodeByAddress(nodeIndex);
            
            // An unknown node address gives null, not an exception.
            if (node == null)
            {
                return null;
            }

            // Should the open of the device be blocked?
            if ((!node.Busy) && (((IAdvancedHostForm)_windowManager).PreFormLaunchAccessCheck(node)))
            {
                // Overload formtype if it's unspecified
                if (formType == FormTypes.StdForm)
                    formType = TeltaNexApplication.DeviceFormDisplayMode;

                var fp = node.FormFactory(formId, formType);

                // Check for null FormId in the form. 
                // There are control panel paths that create a form but don't
                // assign a FormId to the form. 
                if (fp != null) {
                    var teltanex = fp.Form as TeltaNexFormBase;
                    if (teltanex != null) {
                        // Some forms arrive without a FormId; they take the requested one so later
                        // lookups by id can find them.
                        if (teltanex.FormId == null) {
                            teltanex.FormId = formId;
                        }
                    }
                }
                return fp;
            }

            return null;
        }

        #endregion
    }
}
