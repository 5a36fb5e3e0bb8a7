using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Panels;
using Infragistics.Windows.DockManager;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace ControlPanels.Factories
{
    /// <summary>
    /// Makes the designers (ControlPanelForm) of the custom control panels that CustomPanelModel
    /// holds, keeps each live designer under its panel's FormId, copies and releases panels, and
    /// hosts panel windows in the shell, as the form panel factory makes them: a custom panel as a
    /// run-time copy, a master panel from its manager, a device's panel from its node.
    /// </summary>
    public class ControlPanelFactory : IControlPanelFactory, IDisplayPanel, IAdvancedHostForm
    {
        private const string NewPanelName = "Custom Panel";

        private readonly Dictionary<FormId, ControlPanelForm> _designers = new Dictionary<FormId, ControlPanelForm>();
        private readonly IEventAggregator _events;
        private readonly IStateMachine _stateMachine;
        private readonly IWindowGovernor _windowGovernor;
        private readonly IPropertiesGrid _propertiesGrid;
        private readonly ControlsToolbox _toolbox;
        private readonly IGrimReaper _grimReaper;
        private readonly FormPanelFactory _formPanelFactory;

        public ControlPanelFactory(IEventAggregator events, IStateMachine stateMachine, IWindowGovernor windowGovernor,
                                   IPropertiesGrid propertiesGrid, IControlAttributeRepository toolbox, IGrimReaper grimReaper)
        {
            _events = events;
            _stateMachine = stateMachine;
            _windowGovernor = windowGovernor;
            _propertiesGrid = propertiesGrid;
            _toolbox = (ControlsToolbox)toolbox;
            _grimReaper = grimReaper;
            _formPanelFactory = new FormPanelFactory(this, events, stateMachine);
        }

        private static CustomPanelModel Model
        {
            get { return CustomPanelModel.Instance; }
        }

        #region Designers

        public IDesignerPanel CreateDesignerControlPanel(out FormId formId, CustomPanelTypes panelType = CustomPanelTypes.Standard)
        {
            return CreateDesigner(new CustomControlPanel { PanelType = panelType }, out formId);
        }

        /// <summary>
        /// The designer of the panel the gallery handle names; a new panel of that id, label and kind
        /// when the model has none.
        /// </summary>
        public IDesignerPanel CreateDeviceDesignerControlPanel(out FormId formId, IGalleryHandle galleryHandle, CustomPanelTypes panelType = CustomPanelTypes.Standard)
        {
            CustomControlPanel panel = Model.GetCustomPanel(galleryHandle.FormID);
            if (panel == null)
            {
                panel = new CustomControlPanel { FormId = galleryHandle.FormID, PanelType = panelType };
                if (!string.IsNullOrEmpty(galleryHandle.GalleryLabel))
                {
                    panel.PanelNameWithUpdate = galleryHandle.GalleryLabel;
                }
            }
            return CreateDesigner(panel, out formId);
        }

        /// <summary>
        /// An imported panel file: the panel is read from the start of the stream and gets an id of
        /// its own, and a name of its own where another panel has its name; its presets take both.
        /// The rules of its preset triggers go to the rule engine, as the venue file's own rules do.
        /// </summary>
        public IDesignerPanel CreateDesignerControlPanel(out FormId formId, Stream panelStream)
        {
            panelStream.Seek(0, SeekOrigin.Begin);
            var panel = new CustomControlPanel();
            panel.FromXml(new XmlTextReader(panelStream) { XmlResolver = null });
            panel.FormId = null;
            IDesignerPanel designer = CreateDesigner(panel, out formId);
            var rules = new List<LogicStatement>();
            IVenueFile venueFile = ServiceLocator.Instance.GetService<IVenueFile>();
            CustomControlPanel designed = Model.GetCustomPanel(formId);
            foreach (PanelPreset preset in designed == null ? new PresetCollection() : designed.PanelPresets)
            {
                preset.PanelId = formId;
                preset.PanelName = designed.Name;
            }
            if (designer != null && designed != null && venueFile != null)
            {
                designed.WalkForm((c, a) =>
                {
                    var trigger = c as IPresetTriggerLogicSupport;
                    if (trigger != null && trigger.Statement != null)
                        rules.Add(trigger.Statement);
                }, null);
                venueFile.FileIO.RuleEngineAppendRuleStatements(rules);
            }
            return designer;
        }

        /// <summary>
        /// The live designer of the panel, or a new one over the panel the model keeps; null when the
        /// model has no such panel.
        /// </summary>
        public IDesignerPanel RecreateDesignerControlPanel(FormId formId)
        {
            IDesignerPanel designer = GetDesignerControlPanel(formId);
            if (designer != null)
            {
                return designer;
            }
            CustomControlPanel panel = Model.GetCustomPanel(formId);
            return panel == null ? null : CreateDesigner(panel, out formId);
        }

        public IDesignerPanel GetDesignerControlPanel(FormId formId)
        {
            ControlPanelForm designer;
            return formId != null && _designers.TryGetValue(formId, out designer) ? designer : null;
        }

        public IDesignerPanel DuplicateDesignerPanel(FormId oldformId, out FormId newformId)
        {
            newformId = null;
            CustomControlPanel source = Model.GetCustomPanel(oldformId);
            if (source == null)
            {
                return null;
            }
            CustomControlPanel copy = new ControlPanelForm(source, true, _events, _stateMachine).CopyForm(new CustomControlPanel(), false);
            copy.FormId = null;
            copy.PanelNameWithUpdate = UniqueName(source.PanelName);
            return CreateDesigner(copy, out newformId);
        }

        /// <summary>
        /// Closes the panel's designer and takes the panel out of the model. An undoable release
        /// records a step whose undo puts the panel back; any other release disposes the panel.
        /// </summary>
        public void ReleaseControlPanel(FormId formId, bool undoable)
        {
            ControlPanelForm designer;
            if (formId != null && _designers.TryGetValue(formId, out designer))
            {
                _grimReaper.Reap(designer);
            }
            CustomControlPanel panel = Model.RemoveCustomPanel(formId);
            if (panel == null)
            {
                return;
            }
            if (undoable)
            {
                Caretaker.Instance.Add(new UndoReleasePanel(panel));
            }
            else
            {
                panel.Dispose();
            }
        }

        /// <summary>
        /// The designer of a device's default panel, read from the panel the node describes. The old
        /// id is used again when given.
        /// </summary>
        public IDesignerPanel CreateDeviceDefaultControlPanel(out FormId formId, IWirableNode soundwebLondonNode, FormId oldFormId = null)
        {
            formId = null;
            XElement xml = soundwebLondonNode.GetDefaultControlPanel();
            if (xml == null)
            {
                return null;
            }
            CustomControlPanel panel = ReadPanel(xml);
            panel.FormId = oldFormId;
            panel.IsSoundwebPanel = true;
            return CreateDesigner(panel, out formId);
        }

        /// <summary>
        /// The panel of a wired object, read from the panel the object describes and added to the
        /// model without a designer. The old id is used again when given.
        /// </summary>
        public ICustomControlPanel CreateAndAddControlPanel(IWirableObject wirableObject, FormId oldFormId = null)
        {
            XElement xml = wirableObject.GetControlPanel();
            if (xml == null)
            {
                return null;
            }
            CustomControlPanel panel = ReadPanel(xml);
            panel.SetupDefaultParameters(wirableObject);
            if (oldFormId != null)
            {
                panel.FormId = oldFormId;
            }
            AddToModel(panel);
            return panel;
        }

        public IHProFormBase CreateConglomerateRoomCombinePanel(ISet<IRoomCombine> roomCombinesThatReferenceTheRoomModel, IRoomModel roomModel, FormId formId)
        {
            // Nothing in the program asks for a room combine panel; rooms have no panel presenter here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Puts the panel into the model and builds its designer. The designer edits a copy of the
        /// panel on its design surface; that copy becomes the model's panel, so lookups by id reach
        /// the designer.
        /// </summary>
        private IDesignerPanel CreateDesigner(CustomControlPanel panel, out FormId formId)
        {
            AddToModel(panel);
            formId = panel.FormId;
            ControlPanelForm designer = null;
            bool built = false;
            try
            {
                designer = new ControlPanelForm(panel, false, _events, _stateMachine);
                designer.InitializeDesigner(SimpleApplicationFinder.Instance.FindSimpleApplication(typeof(System.Windows.Forms.Application)),
                                            TeltaNexApplication.IDisplayPanel, _propertiesGrid, _toolbox);
                built = designer.CustomForm != null;
            }
            finally
            {
                // A designer that could not be built leaves no panel behind in the model.
                if (!built)
                {
                    Model.RemoveCustomPanel(formId);
                }
            }
            if (!built)
            {
                designer.Dispose();
                return null;
            }
            if (designer.CustomForm != panel)
            {
                Model.AddCustomPanel(designer.CustomForm);
                panel.Dispose();
            }
            _designers[formId] = designer;
            FormId id = formId;
            _grimReaper.SubscribeForFuneralInvitation(designer, doomed => _designers.Remove(id));
            return designer;
        }

        /// <summary>
        /// A panel without an id gets a new one, and one without a name, or with another panel's
        /// name, a name of its own.
        /// </summary>
        private static void AddToModel(CustomControlPanel panel)
        {
            if (panel.FormId == null)
            {
                panel.FormId = Model.CreateNewCustomPanelFormId();
            }
            FormId owner = string.IsNullOrEmpty(panel.Name) ? null : Model.GetCustomPanelFormId(panel.Name);
            if (string.IsNullOrEmpty(panel.Name) || (owner != null && !owner.Equals(panel.FormId)))
            {
                panel.PanelNameWithUpdate = UniqueName(string.IsNullOrEmpty(panel.PanelName) ? NewPanelName : panel.PanelName);
            }
            Model.AddCustomPanel(panel);
        }

        /// <summary>
        /// The name itself when no panel has it, else the name with the first free number after it.
        /// </summary>
        private static string UniqueName(string name)
        {
            string result = name;
            for (int n = 1; Model.GetCustomPanelFormId(result) != null; n++)
            {
                result = string.Format("{0} {1}", name, n);
            }
            return result;
        }

        private static CustomControlPanel ReadPanel(XElement xml)
        {
            var panel = new CustomControlPanel();
            using (var reader = new XmlTextReader(new StringReader(xml.ToString())))
            {
                panel.FromXml(reader);
            }
            return panel;
        }

        /// <summary>
        /// Undoing the release puts the panel back into the model; redoing takes it out again.
        /// </summary>
        private class UndoReleasePanel : ICommand
        {
            private readonly CustomControlPanel _panel;

            public UndoReleasePanel(CustomControlPanel panel)
            {
                _panel = panel;
            }

            public bool Execute()
            {
                CustomPanelModel.Instance.RemoveCustomPanel(_panel.FormId);
                return true;
            }

            public bool Unexecute()
            {
                CustomPanelModel.Instance.AddCustomPanel(_panel);
                return true;
            }
        }

        #endregion

        #region Hosting

        /// <summary>
        /// A device's panel is the form hosted under its node's id; a modal panel is shown as a
        /// dialog.
        /// </summary>
        public void LaunchDevicePanel(IVenueDevice model, bool isModalPanel = false)
        {
            var node = model as INode;
            if (node == null || node.Busy)
            {
                return;
            }
            HostProxy(MakeFormProxy(new FormId(node.Address, 0, 0)), isModalPanel);
        }

        public void HostForm(FormProxy formProxy)
        {
            HostProxy(formProxy, false);
        }

        /// <summary>
        /// A saved window opens again: in its designer when it was saved as one, else as its panel,
        /// floating where it was.
        /// </summary>
        public void HostForm(FormState formState)
        {
            if (formState.LoadInDesigner)
            {
                var designer = RecreateDesignerControlPanel(formState.FormId);
                if (designer != null)
                {
                    _windowGovernor.Show(designer);
                }
                return;
            }
            HostForm(formState.FormId, false, formState.IsFloating ? formState.Location : (Point?)null);
        }

        /// <summary>
        /// A start location opens the panel floating there.
        /// </summary>
        public void HostForm(FormId formToDisplay, bool isConvertiblePanel = false, Point? startLocation = null)
        {
            FormProxy proxy = MakeFormProxy(formToDisplay);
            var form = proxy == null ? null : proxy.Form as TeltaNexFormBase;
            if (form != null && startLocation.HasValue)
            {
                form.IsFloating = true;
                form.StartPosition = FormStartPosition.Manual;
                form.Location = startLocation.Value;
            }
            HostProxy(proxy, false);
        }

        /// <summary>
        /// The window manager's display service shows the panel when there is one; else it is hosted
        /// here.
        /// </summary>
        public void DisplayCustomPanelFromSaWindowManager(FormId formToDisplay, bool isConvertiblePanel = false)
        {
            if (TeltaNexApplication.IDisplayPanel != null)
            {
                TeltaNexApplication.IDisplayPanel.DisplayPanel(formToDisplay, isConvertiblePanel);
            }
            else
            {
                HostForm(formToDisplay, isConvertiblePanel);
            }
        }

        public void DisplayPanel(FormProxy formToDisplay)
        {
            HostForm(formToDisplay);
        }

        public void DisplayPanel(FormId formToDisplay, bool isConvertiblePanel = false)
        {
            HostForm(formToDisplay, isConvertiblePanel);
        }

        public void Float(FormId formToDisplay, FormTypes formtype)
        {
            HostForm(formToDisplay, false, Point.Empty);
        }

        public void Dock(FormId formToDisplay, FormTypes formtype)
        {
            HostForm(formToDisplay);
        }

        public void ApplicationWindowFocus()
        {
            System.Windows.Application.Current?.MainWindow?.Activate();
        }

        private FormProxy MakeFormProxy(FormId formId)
        {
            return _formPanelFactory.MakeFormProxy(formId);
        }

        /// <summary>
        /// A device's panel opens for a user allowed to reach device panels.
        /// </summary>
        public bool PreFormLaunchAccessCheck(INode node)
        {
            return AccessControl.CheckPoint.IsAllowedGuiFunction(GuiFunctionIndexes.Funct_2011_DevicePanelAccessAndEdit);
        }

        /// <summary>
        /// A form that is no window view model is shown inside one; a floating form opens floating.
        /// </summary>
        private void HostProxy(FormProxy proxy, bool modal)
        {
            Form form = proxy == null ? null : proxy.Form;
            if (form == null)
            {
                return;
            }
            if (modal)
            {
                form.ShowDialog();
                return;
            }
            var screen = form as LegacyScreen;
            if (screen == null)
            {
                screen = new LegacyScreen { DisplayName = form.Text, ClientSize = form.Size };
                form.TopLevel = false;
                form.FormBorderStyle = FormBorderStyle.None;
                form.Dock = DockStyle.Fill;
                screen.Controls.Add(form);
                form.Show();
            }
            var formBase = form as TeltaNexFormBase;
            var settings = formBase != null && formBase.IsFloating ? new DockManagerSettings(true, PaneLocation.Floating) : null;
            _windowGovernor.Show(screen, settings);
        }

        #endregion
    }
}
