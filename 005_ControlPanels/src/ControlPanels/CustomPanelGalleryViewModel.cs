/*
 * Keeps the ribbon's Panels gallery of custom control panels in step with a map from item key to
 * panel designer, routing every add and remove through undoable commands handed to the Caretaker.
 * New, imported, cloned and device-derived panels all pass through AddCustomPanel, which wraps the
 * item in an UndoAddRemoveCCPGalleryItem whose Execute fills the map, the bound Panels collection
 * and the inherited gallery together, while Unexecute reverses that. Item actions arrive as
 * GalleryItemEvent messages through the event aggregator and Handle dispatches them by action,
 * looking up the designer under the item's key. Clearing, reverting and file export build on the
 * same map and collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;
using Caliburn.Micro;
using Controls;
using Controls.Models;
using Controls.ViewModels;
using EventLog;
using Foundation;
using Infragistics.Windows.Ribbon;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// This class is the ViewModel for the Control Panel gallery. The gallery stands on the ribbon (its Panels
    /// gallery tool), each item shown in CustomGalleryItemView.
    /// </summary>
    public class CustomPanelGalleryViewModel : GalleryViewModel,
        ICustomPanelGallery,
        IHandle<GalleryItemEvent>,
        IStringValidation
    {
        private IEventAggregator _eventAggregator;
        private IWindowGovernor _windowGovernor;
        private readonly IStateMachine _stateMachine;
        private readonly IOnlineWindowOrganizer _onlineWindowOrganzier;
        /// <summary>
        /// Maps each gallery item's key to its designer. Only UndoAddRemoveCCPGalleryItem adds or
        /// removes entries, apart from the final Clear in RevertToDefault, so it tracks Panels as
        /// long as changes go through that command.
        /// </summary>
        private  Dictionary<string, IGalleryHandle> _keyToViewModelMap; // one per item

        public CustomPanelGalleryViewModel(IEventAggregator eventAggregator, IWindowGovernor windowGovernor, IStateMachine stateMachine, IPanelDesignerFactory panelDesignerFactory, ICreateLinkToPanel createLinkToPanelInstance, IGrimReaper grimReaper, IOnlineWindowOrganizer onlineWindowOrganizer, IRibbonComposer composer)
            : base(panelDesignerFactory, grimReaper, createLinkToPanelInstance)
        {
            Panels = new BindableCollection<IGalleryItemModel>();

            _windowGovernor = windowGovernor;
            _stateMachine = stateMachine;
            _eventAggregator = eventAggregator;
            _onlineWindowOrganzier = onlineWindowOrganizer;

            // Subscribing registers Handle(GalleryItemEvent) to receive the gallery item messages
            // published on the aggregator.
            _eventAggregator.Subscribe(this);

            _keyToViewModelMap = new Dictionary<string, IGalleryHandle>();

            // The gallery, its new-panel menu and its import button stand on the ribbon.
            composer.Add(this);
        }

        /// <summary>
        /// The attribute places this on the ribbon as a menu listing the Basic, Standard and
        /// Windows panel types, and the chosen type arrives as the argument.
        /// </summary>
        [RibbonComposition("New Panel", RibbonTabs.Setup, RibbonGroups.ControlPanels, 0, ToolType.Menu, RibbonToolSizingMode.ImageAndTextLarge, "New Panel",
            CustomPanelTypes.Basic, CustomPanelTypes.Standard, CustomPanelTypes.Windows)]
        public void NewCustomPanel(CustomPanelTypes type)
        {
            // When HaveAvailableUserResources reports no room, nothing is created and no designer
            // window opens.
            if (!UserObjectInterop.HaveAvailableUserResources())
                return;

            // The Caretaker's auto-compositing flag is set before the factory runs, and the
            // finally clears it even if creation or the naming dialog throws.
            Caretaker.Instance.IsAutoCompositing = true;
            try
            {
                IGalleryHandle handle = _panelDesignerFactory.CreateCustomPanelDesigner(type);
                // A null handle from the factory means nothing was created, so the gallery is left
                // untouched.
                if (handle != null)
                {
                    // Passing true for isDefaultCreation makes AddCustomPanel ask the user for a
                    // name, and the null key makes it generate a GUID.
                    AddCustomPanel(handle, null, true, true);

                    // show this as the active designer
                    ActivatePanel(handle, true);
                }
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        /// <summary>
        /// Adds a custom panel to the gallery under the given key (a new one if none is given),
        /// optionally asking the user for its name and granting the current user access to it.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="key"></param>
        public void AddCustomPanel(IGalleryHandle handle, string key = null, bool isDefaultCreation = false, bool grantCurrentUserAccesPermissions = false)
        {
            // Sets auto-compositing itself and clears it before returning, so a caller that set
            // the flag earlier continues with it off after this call.
            Caretaker.Instance.IsAutoCompositing = true;
            // Handles passed here are expected to implement IHaveCustomPanelType, whose PanelType
            // selects the image shown for the item.
            IHaveCustomPanelType ihavePanelType = handle as IHaveCustomPanelType;
            ImageSource image = CcpTypeHelper.GetImage(ihavePanelType.PanelType);
            // A caller may pass an existing key, as the device-designer case in Handle does.
            // Otherwise a fresh GUID string becomes the item's key.
            if (key == null)
                key = Guid.NewGuid().ToString();

            if (isDefaultCreation)
            {
                // The dialog starts with the designer's current label and receives this gallery as
                // its IStringValidation.
                var renameVmPanel = new RenamePanelViewModel(handle.GalleryLabel, this, false, "Panel Name");
                _windowGovernor.ShowDialog(renameVmPanel);
                // NoUndoNeeded is raised only around the label assignment, so giving the new panel
                // its first name records no rename step. It is lowered again right after.
                CcpNamingHelper.UndoRename.NoUndoNeeded = true;
                handle.GalleryLabel = renameVmPanel.Result;
                CcpNamingHelper.UndoRename.NoUndoNeeded = false;
            }

            if (grantCurrentUserAccesPermissions)
            {
                // Every call made within this class passes true here.
                GrantAccessPermissionsToCurrentUser(handle);
            }

            GalleryItemModel itemModel = new CustomGalleryItemModel(image, handle, key, _eventAggregator, this, _onlineWindowOrganzier);
            // Running the command through ExecuteAdd is the only step here that puts the item into
            // the map and Panels. Undoing it runs Unexecute, which removes the item again.
            Caretaker.Instance.ExecuteAdd(new UndoAddRemoveCCPGalleryItem(this, handle, itemModel, true));

            Caretaker.Instance.IsAutoCompositing = false;

            // subscribe after done composite
            SubscribeToGrimReaper(handle);
        }

        #region Properties and Events

        /// <summary>
        /// IGalleryEvents
        /// </summary>
        [RibbonComposition("Panels", RibbonTabs.Setup, RibbonGroups.ControlPanels, 4, ToolType.Gallery, RibbonToolSizingMode.ImageAndTextLarge, "Panels")]
        public BindableCollection<IGalleryItemModel> Panels { get; private set; }

        #endregion

        /// <summary>
        /// Respond to a message from the gallery coming from the delegate action.
        /// </summary>
        /// <param name="message"></param>
        public void Handle(GalleryItemEvent message)
        {
            if (message == null)
                return;
            // NewDeviceDesigner first builds a device panel from the item's designer. It then
            // falls through to the common key check and shares the Activate branch below, which
            // activates the designer mapped to the message's key.
            if (message.Action.Equals(GalleryAction.NewDeviceDesigner))
            {
                // if we have no user resources, don't let them create a new item.
                if (!UserObjectInterop.HaveAvailableUserResources())
                    return;
                IGalleryHandle handle = _panelDesignerFactory.CreateDeviceCustomPanelDesigner(CustomPanelTypes.RegularCustomPanel, message.GalleryItem.GalleryHandle);
                // The user-object count is read twice. Example with a limit of 100: a count of 99
                // adds the panel, a count of 101 returns at the next check, and a count of exactly
                // 100 neither adds the panel nor returns.
                if (handle != null && UserObjectInterop.GetUserObjectCount() < UserObjectInterop.SafeWindowsUserObjectLimit)
                {
                    AddCustomPanel(handle, message.GalleryItem.Key, false, true);
                };
                if (UserObjectInterop.GetUserObjectCount() > UserObjectInterop.SafeWindowsUserObjectLimit)
                    return;
            }
            // Apart from Clear, an action on an item whose key is not in the map is dropped here.
            if (message.Action != GalleryAction.Clear && !_keyToViewModelMap.ContainsKey(message.GalleryItem.Key))
                return;

            // For Clear the item may be null, and vm is then null. On every other path the key was
            // found above, so vm is the mapped designer.
            IGalleryHandle vm = message.GalleryItem != null ? GetViewModel(message.GalleryItem.Key) : null;

            switch (message.Action)
            {
                // Launch, Open and DoubleClick all launch the designer. A Win32Exception from the
                // launch is caught and ignored.
                case GalleryAction.Launch:
                case GalleryAction.Open:
                case GalleryAction.DoubleClick:
                    if (!UserObjectInterop.HaveAvailableUserResources())
                        return;
                    if (vm != null)
                    {
                        try
                        {
                            vm.Launch();
                        }
                        catch (Win32Exception)
                        {
                        }
                    }

                    break;

                // Activation is requested as undoable. Here a Win32Exception is reported to
                // ExceptionTracker rather than ignored.
                case GalleryAction.Activate:
                case GalleryAction.NewDeviceDesigner:
                    if (!UserObjectInterop.HaveAvailableUserResources())
                        return;
                    try
                    {
                        ActivatePanel(vm, true);
                    }
                    catch (Win32Exception ex)
                    {
                        ExceptionTracker.Send(ex);
                    }

                    break;

                // RemovePanel records the removal as an undoable command.
                case GalleryAction.Delete:
                    try
                    {
                        RemovePanel(message.GalleryItem);
                    }
                    catch (Win32Exception)
                    {
                    }

                    break;

                case GalleryAction.Rename:
                    // The command's Execute reads the current label as the old name, so undoing
                    // the rename restores whatever label the item had when the rename ran.
                    RenamePanelViewModel renameVmPanel = new RenamePanelViewModel(vm.GalleryLabel, this, true, "");
                    _windowGovernor.ShowDialog(renameVmPanel);
                    Caretaker.Instance.ExecuteAdd(new UndoRenameAssociatedCustomPanels(this, renameVmPanel.Result, message.GalleryItem));

                    break;

                case GalleryAction.Clear:
                    ClearAllPanels();
                    break;

                // Clones the selected designer through the factory. The copy is added under a new
                // GUID key, with auto-compositing set across both steps and cleared in the
                // finally.
                case GalleryAction.CreateFrom:
                    if (!UserObjectInterop.HaveAvailableUserResources())
                        return;
                    try
                    {
                        Caretaker.Instance.IsAutoCompositing = true;
                        IGalleryHandle clonedHandle = _panelDesignerFactory.CreateCustomPanelDesigner(vm);
                        if (clonedHandle != null)
                        {
                            AddCustomPanel(clonedHandle, null, false, true);
                        }
                    }
                    catch (Win32Exception)
                    {
                    }
                    finally
                    {
                        Caretaker.Instance.IsAutoCompositing = false;
                    }

                    break;

                // Export goes by the designer's FormID, which ExportPanel matches against each
                // item in Panels.
                case GalleryAction.Export:
                    ExportPanel(vm.FormID);
                    break;

                case GalleryAction.LinkToPanel:
                    if (!UserObjectInterop.HaveAvailableUserResources())
                        return;
                    // The link dialog receives every other panel in the gallery. The item named in
                    // the message is left out through Equals, so a panel is never offered a link
                    // to itself.
                    var otherPanels = new BindableCollection<IGalleryItemModel>();

                    foreach (var panel in Panels)
                    {
                        if (!panel.Equals(message.GalleryItem))
                            otherPanels.Add(panel);
                    }

                    try
                    {
                        _createLinkToPanelInstance.Launch(vm, otherPanels);
                    }
                    catch (Win32Exception)
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// For emptying the entire gallery (so a new one can be loaded)
        /// </summary>
        public void ClearAllPanels()
        {
            if (Panels != null)
            {
                try
                {
                    // Removal works on a copy because each RemovePanel changes Panels through its
                    // command, and enumerating Panels while it changes would throw.
                    var itemsToRemove = new List<IGalleryItemModel>(Panels);

                    // The removals run inside a SuspendAction of type RevertRecovery, which the
                    // using block disposes once they finish.
                    using (SuspendAction suspender = new SuspendAction(SuspendAction.SuspendActionType.RevertRecovery))
                    {
                        itemsToRemove.ForEach(p => RemovePanel(p));
                    }

                    // Clearing afterwards also empties Panels of any item whose key was not
                    // mapped, since RemovePanel skips those.
                    Panels.Clear();
                }

                catch (Exception ex)
                {
                    // On any failure the error is reported and Panels is still cleared, so the
                    // gallery ends up empty even though the map may keep entries.
                    ExceptionTracker.Send(ex);
                    Panels.Clear();
                }                
            }
        }

        /// <summary>
        /// When the Revert button is clicked, reverts back to a new default (where the Undo stack is memorialized and deleted)
        /// </summary>
        public void RevertToDefault()
        {
            try
            {
                // Designers and items are copied first, because ClearAllPanels empties the map and
                // Panels. The copies let each one be disposed afterwards.
                var panelViewModels = new List<IGalleryHandle>(_keyToViewModelMap.Values);
                var panels = new List<IGalleryItemModel>(Panels);

                // Clear() will unsubscribe from events. 
                ClearAllPanels();
                Panels.Clear();

                foreach (var panelVm in panelViewModels)
                    panelVm.Dispose();

                foreach (var panel in panels)
                    panel.Dispose();
            }
            catch (Exception ex)
            {
                TeltaNexLog.Log(0, logType.Console, logCategory.Operator, logPriority.Critical, DateTime.Now, "RevertToDefault", ex.ToString());
            }

            // By this point the removals should have emptied the map, and the assert checks that.
            // The Clear after it empties the map whatever the outcome.
            TelnetLog.Assert(_keyToViewModelMap.Count == 0);

            _keyToViewModelMap.Clear();
            // The Caretaker's revert runs last, after ClearAllPanels has handed it the remove
            // commands.
            Caretaker.Instance.RevertToDefault();
        }

        [RibbonComposition("Import Panel", RibbonTabs.Setup, RibbonGroups.ControlPanels, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Import Panel")]
        public void Import(string panelFileName = null)
        {
            if (UserObjectInterop.HaveAvailableUserResources() == false)
                return;
            FileInfo fi = null;
            // Without a path the user picks a .panel file. If the dialog is cancelled, fi stays
            // null and the method ends with no message.
            if (string.IsNullOrWhiteSpace(panelFileName))
            {
                // get the file name
                OpenFileDialog asFile = new OpenFileDialog();
                asFile.DefaultExt = "panel";
                asFile.Filter = String.Format("{0} Panel|*.panel", TeltaNexApplication.AppName);

                // The dialog opens in the remembered start directory when one is set. The chosen
                // file's folder is stored back as the new start directory.
                if (TeltaNexApplication.Preferences.DefaultStartDirectory.Length > 0)
                    asFile.InitialDirectory = TeltaNexApplication.Preferences.DefaultStartDirectory;

                // pre-load
                if (asFile.ShowDialog() == DialogResult.OK)
                {
                    panelFileName = asFile.FileName;
                    fi = new FileInfo(panelFileName);
                    TeltaNexApplication.Preferences.DefaultStartDirectory = fi.Directory.FullName;
                }
            }
            else
            {
                fi = new FileInfo(panelFileName);
            }

            // Only an existing file is loaded. The factory reads the designer from a read-only
            // stream, and the result is added under a new key, activated, and the storage is
            // marked dirty.
            if (fi != null && fi.Exists)
            {
                IGalleryHandle vm = _panelDesignerFactory.CreateCustomPanelDesigner(new FileStream(panelFileName, FileMode.Open, FileAccess.Read));
                Caretaker.Instance.IsAutoCompositing = true;
                AddCustomPanel(vm, null, false, true);
                ActivatePanel(vm, true);
                Caretaker.Instance.IsAutoCompositing = false;
                TeltaNexStorage.IsDirty = true;
            }
            else if (fi != null)
            {
                // A file named that is not there is reported, as a failed export is.
                new Dialog<Answer>(DialogType.ErrorMessage, "Import Panel", string.Format("The file {0} cannot be found.", panelFileName), Answer.OK);
            }
        }

        public void ExportPanel(FormId formId)
        {            
            // Every item whose designer has this FormID gets its own file prompt. If the name is
            // null or empty, ExportPanels returns false and nothing is logged.
            foreach (var panel in Panels)
            {
                if (panel.GalleryHandle.FormID.Equals(formId))
                {
                    string fileName = ChooseExportFileName();
                    var PanelIds = new List<FormId> { formId };
                    if (ExportPanels(fileName, PanelIds))
                    {
                        TeltaNexLog.Log(new EventLog.LogEntry(0, logType.EventLog, logCategory.Operator, logPriority.Critical, DateTime.Now, "File Save", "Successfully saved file " + fileName + ". "));
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a null or empty name, or when an existing file cannot be deleted.
        /// Otherwise it writes the listed panels and returns true.
        /// </summary>
        private bool ExportPanels(string fileName, List<FormId> PanelIds)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;
            // The existing file is deleted first because OpenOrCreate does not truncate. Without
            // this, a shorter save would leave old bytes past the new end. A failed delete shows
            // the reason and returns false.
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception ex)
                {
                    string exceptionMessage = string.Format("The file {0} cannot be overwritten due to:\n\n{1}.",
                        Path.GetFileName(fileName), ex.Message);
                    new Dialog<Answer>(DialogType.ErrorMessage, "Export Panels", exceptionMessage, Answer.OK);
                    return false;
                }
            }

            Stream stream = new FileStream(fileName, FileMode.OpenOrCreate);

            if (stream != null)
            {
                // The stream returned by SavePanels is the one that gets closed. Exceptions from
                // saving are not caught here and reach the caller.
                stream = CustomPanelModel.Instance.SavePanels(stream, PanelIds, true);
                stream.Close();
            }

            return true;
        }

        private string ChooseExportFileName()
        {
            return CustomPanelsPresenter.Instance.ChooseExportFileName();
        }

        /// <summary>
        /// Only designers implementing IWindowRemote can be activated. Any other handle, or null,
        /// is ignored.
        /// </summary>
        private void ActivatePanel(IGalleryHandle handle, bool undoable)
        {
            IWindowRemote ivmm = handle as IWindowRemote;
            if (ivmm != null)
                ivmm.Activate(undoable);
        }

        /// <summary>
        /// Remove the panel from the gallery.
        /// </summary>
        /// <param name="galleryItem"></param>
        private void RemovePanel(IGalleryItemModel galleryItem)
        {
            // Items whose key is not mapped are skipped, so removing the same item a second time
            // does nothing.
            if (_keyToViewModelMap.ContainsKey(galleryItem.Key))
            {
                IGalleryHandle vm = _keyToViewModelMap[galleryItem.Key];
                // The command is built before the designer is disposed, and the Caretaker runs it
                // after the disposal.
                var command = new UndoAddRemoveCCPGalleryItem(this, vm, galleryItem, false);
                try
                {
                    Caretaker.Instance.IsAutoCompositing = true;
                    vm.UndoableDispose();
                    // the gallery exits first, so it will remove itself from the CustomPanelsList.
                    Caretaker.Instance.ExecuteAdd(command);
                }
                finally
                {
                    Caretaker.Instance.IsAutoCompositing = false;
                }
            }
        }

        /// <summary>
        /// Get the ViewModel given a key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private IGalleryHandle GetViewModel(string key)
        {
            // Returns null for an unknown key instead of throwing.
            if (_keyToViewModelMap.ContainsKey(key))
                return _keyToViewModelMap[key];

            return null;
        }

        #region ICustomPanelGallery Members

        /// <summary>
        /// Any name that is not null, empty or whitespace is Valid, and anything else is
        /// NoValidationAvailable. oldName is not consulted, so a name already used by another panel
        /// is accepted.
        /// </summary>
        public StringValidationStatus Validate(string oldName, string updatedName)
        {
            if (!String.IsNullOrWhiteSpace(updatedName))
                return StringValidationStatus.Valid;

            return StringValidationStatus.NoValidationAvailable;
        }

        /// <summary>
        /// Undoable rename of one gallery item. Both directions set the handle's label first and
        /// then call the inherited RenameGalleryItem with the from and to names. Execute captures
        /// the old name each time it runs, so a redo after an undo captures it again.
        /// </summary>
        public class UndoRenameAssociatedCustomPanels : Foundation.ICommand
        {
            public UndoRenameAssociatedCustomPanels(CustomPanelGalleryViewModel outerClass, string newPanelName, IGalleryItemModel galleryItemModel)
            {
                _outerClass = outerClass;
                _newPanelName = newPanelName;
                _galleryItemModel = galleryItemModel;
            }

            public bool Execute()
            {
                _oldPanelName = _galleryItemModel.GalleryHandle.GalleryLabel;
                _galleryItemModel.GalleryHandle.GalleryLabel = _newPanelName;

                _outerClass.RenameGalleryItem(_oldPanelName, _newPanelName, _galleryItemModel);
                return true;
            }

            public bool Unexecute()
            {
                _galleryItemModel.GalleryHandle.GalleryLabel = _oldPanelName;
                _outerClass.RenameGalleryItem(_newPanelName, _oldPanelName, _galleryItemModel);
                return true;
            }

            private String _oldPanelName;
            private String _newPanelName;
            private IGalleryItemModel _galleryItemModel;
            private CustomPanelGalleryViewModel _outerClass;
        }

        /// <summary>
        /// One class serves both directions. When isAdd is true, Execute adds and Unexecute
        /// removes; when it is false, the reverse. Undoing a RemovePanel therefore re-adds the same
        /// item and designer under the original key.
        /// </summary>
        public class UndoAddRemoveCCPGalleryItem : Foundation.ICommand
        {
            public UndoAddRemoveCCPGalleryItem(CustomPanelGalleryViewModel outerClass, IGalleryHandle handle, IGalleryItemModel galleryItem, bool isAdd)
            {
                _outerClass = outerClass;
                _galleryItem = galleryItem;
                _isAdd = isAdd;
                _handle = handle;
            }

            #region ICommand Members

            public bool Execute()
            {
                if (_isAdd)
                    return AddItem();
                else
                    return RemoveItem();
            }

            public bool Unexecute()
            {
                if (_isAdd)
                    return RemoveItem();
                else
                    return AddItem();
            }

            #endregion

            #region Private Methods

            private bool AddItem()
            {
                // Dictionary.Add throws if the key is already mapped, and it does so before Panels
                // or the inherited gallery is touched.
                _outerClass._keyToViewModelMap.Add(_galleryItem.Key, _handle);
                _outerClass.Panels.Add(_galleryItem);
                _outerClass.AddGalleryItem(_galleryItem);
                return true;
            }

            private bool RemoveItem()
            {
                // Remove on the dictionary and on the collection simply returns false when the key
                // or item is absent, so removing an item that is already gone does not throw at
                // these two steps.
                _outerClass._keyToViewModelMap.Remove(_galleryItem.Key);
                _outerClass.Panels.Remove(_galleryItem);
                _outerClass.RemoveGalleryItem(_galleryItem);
                return true;
            }

            #endregion

            private IGalleryItemModel _galleryItem;
            private CustomPanelGalleryViewModel _outerClass;
            private bool _isAdd;
            private IGalleryHandle _handle;
        }
        #endregion
    }
}
