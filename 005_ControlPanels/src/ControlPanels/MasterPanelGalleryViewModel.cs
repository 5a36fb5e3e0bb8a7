using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Controls.ViewModels;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// The gallery of master control panels. Items come and go through the undoable
    /// UndoAddRemoveMCPGalleryItem, so the key map and the gallery change together; removing an
    /// item also removes its panel from the presenter. For the selected devices it keeps the
    /// master panels they can be added to and the ones they can be removed from.
    /// </summary>
    public class MasterPanelGalleryViewModel : GalleryViewModel, IMasterPanelGalleryViewModel
    {
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The master panel types the program offers; a type applies to the devices whose class id
        /// it supports.
        /// </summary>
        private readonly List<IMasterControlPanelType> _masterControlPanelTypes = new List<IMasterControlPanelType>();

        private List<IDeviceViewModel> _selectedDevices = new List<IDeviceViewModel>();

        internal readonly Dictionary<string, IGalleryHandle> _keyToViewModelMap = new Dictionary<string, IGalleryHandle>();
        internal readonly MasterPanelPresenter _masterPanelPresenter = MasterPanelPresenter.Instance;

        public MasterPanelGalleryViewModel(IEventAggregator eventAggregator, IPanelDesignerFactory panelDesignerFactory, IGrimReaper grimReaper, ICreateLinkToPanel createLinkToPanel)
            : base(panelDesignerFactory, grimReaper, createLinkToPanel)
        {
            MasterPanelGallery = new BindableCollection<IGalleryItemModel>();
            AddDevicesPanels = new BindableCollection<string>();
            RemoveDevicesPanels = new BindableCollection<string>();
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
        }

        public BindableCollection<IGalleryItemModel> MasterPanelGallery { get; private set; }

        /// <summary>
        /// The user-made master panels the selected devices can be added to.
        /// </summary>
        public BindableCollection<string> AddDevicesPanels { get; private set; }

        /// <summary>
        /// The user-made master panels that show any of the selected devices.
        /// </summary>
        public BindableCollection<string> RemoveDevicesPanels { get; private set; }

        public List<IDeviceViewModel> SelectedDevices
        {
            get { return _selectedDevices; }
            set
            {
                _selectedDevices = value ?? new List<IDeviceViewModel>();
                UpdatePanelsMenuItems();
            }
        }

        private List<IVenueElementKey> SelectedKeys
        {
            get { return _selectedDevices.Where(d => d != null).Select(d => d.Key).ToList(); }
        }

        public bool DoDevicesHasMasterControlPanelType()
        {
            return GetMasterControlPanelTypes(_selectedDevices).Count > 0;
        }

        public IList<IMasterControlPanelType> GetMasterControlPanelTypes(List<IDeviceViewModel> deviceViewModelList)
        {
            var classIds = new HashSet<ushort>((deviceViewModelList ?? new List<IDeviceViewModel>())
                .Select(d => d == null ? null : d.Model as INode)
                .Where(n => n != null)
                .Select(n => n.ClassID));
            return _masterControlPanelTypes.Where(t => t.SupportedNodes.Any(classIds.Contains)).ToList();
        }

        /// <summary>
        /// Makes a master panel of the given type for the selected devices it supports, adds it to
        /// the gallery and opens it.
        /// </summary>
        public void Create(object type)
        {
            var panelType = type as IMasterControlPanelType;
            if (panelType == null)
                return;

            var nodes = _selectedDevices.Where(d => d != null && d.Model is INode && panelType.SupportedNodes.Contains(((INode)d.Model).ClassID))
                .Select(d => new PanelNode(d.Key)).ToList();
            string name = panelType.Name;
            for (int i = 2; _masterPanelPresenter.Contains(name); i++)
                name = panelType.Name + " " + i;

            Caretaker.Instance.IsAutoCompositing = true;
            try
            {
                _masterPanelPresenter.AddPanel(new MasterControlPanelItem(panelType.AssemblyClassName, panelType.DllName, name, nodes, panelType.PanelGenus));
                IGalleryHandle handle = _panelDesignerFactory.CreateMasterPanelDesigner();
                if (handle != null)
                {
                    handle.GalleryLabel = name;
                    AddMasterPanel(handle, false, true, panelType.PanelGenus, true);
                }
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        public void AddMasterPanel(IGalleryHandle handle, bool isChannelMaster, bool launchPanel, PanelGenus panelGenus, bool grantAccessPermissionsToCurrentUser = false)
        {
            if (handle == null)
                return;

            if (grantAccessPermissionsToCurrentUser)
                GrantAccessPermissionsToCurrentUser(handle);

            IGalleryItemModel item = _panelDesignerFactory.CreateMasterGalleryItemModel(handle, isChannelMaster, panelGenus);
            if (item == null)
                return;

            Caretaker.Instance.ExecuteAdd(new UndoAddRemoveMCPGalleryItem(this, handle, item, true));
            SubscribeToGrimReaper(handle);

            if (launchPanel)
                handle.Launch();
        }

        /// <summary>
        /// Removes the item and its panel through the undo stack; unknown items are ignored.
        /// </summary>
        public void RemoveMasterPanel(IGalleryItemModel galleryItem)
        {
            IGalleryHandle handle;
            if (galleryItem == null || !_keyToViewModelMap.TryGetValue(galleryItem.Key, out handle))
                return;

            Caretaker.Instance.ExecuteAdd(new UndoAddRemoveMCPGalleryItem(this, handle, galleryItem, false));
        }

        public void RenameMasterPanel(IGalleryItemModel galleryItem, string newName)
        {
            if (galleryItem == null || Validate(galleryItem.Text, newName) != StringValidationStatus.Valid)
                return;

            Caretaker.Instance.ExecuteAdd(new UndoRenameAssociatedMasterPanels(this, newName, galleryItem));
        }

        public override void RenameGalleryItem(string oldPanelName, string newPanelName, IGalleryItemModel galleryItemModel)
        {
            _masterPanelPresenter.RenamePanel(oldPanelName, newPanelName);
            base.RenameGalleryItem(oldPanelName, newPanelName, galleryItemModel);
            UpdateAddorRemoveMenuItems();
        }

        public void AddSelectedDevices(string panelName)
        {
            Caretaker.Instance.ExecuteAdd(new UndoMasterPanelDevice(panelName, SelectedKeys, this, true));
        }

        public void RemoveSelectedDevices(string panelName)
        {
            Caretaker.Instance.ExecuteAdd(new UndoMasterPanelDevice(panelName, SelectedKeys, this, false));
        }

        public void UpdatePanelsMenuItems()
        {
            UpdateAddorRemoveMenuItems();
        }

        /// <summary>
        /// Panels made for a room or rack are left out: their devices follow the container.
        /// </summary>
        public void UpdateAddorRemoveMenuItems()
        {
            var keys = SelectedKeys;
            var panels = MasterPanelGallery.Select(p => p.Text)
                .Where(n => _masterPanelPresenter.Contains(n) && !_masterPanelPresenter.GetPanel(n).IsAutoGenerated).ToList();

            AddDevicesPanels.Clear();
            RemoveDevicesPanels.Clear();
            if (keys.Count == 0)
                return;

            AddDevicesPanels.AddRange(panels.Where(n => keys.Any(k => !_masterPanelPresenter.GetPanel(n).Nodes.Any(node => node.Key.Equals(k)))));
            RemoveDevicesPanels.AddRange(panels.Where(n => _masterPanelPresenter.CanRemoveDevices(n, keys)));
        }

        /// <summary>
        /// Empties the gallery (so a new venue can be loaded); the removals are not undoable.
        /// </summary>
        public void ClearAllPanels()
        {
            foreach (var item in MasterPanelGallery.ToList())
            {
                new UndoAddRemoveMCPGalleryItem(this, _keyToViewModelMap[item.Key], item, false).Execute();
            }
        }

        public void RevertToDefault()
        {
            var handles = _keyToViewModelMap.Values.ToList();
            var items = MasterPanelGallery.ToList();
            ClearAllPanels();

            foreach (var handle in handles)
                handle.Dispose();
            foreach (var item in items)
                item.Dispose();

            _selectedDevices = new List<IDeviceViewModel>();
            UpdateAddorRemoveMenuItems();
        }

        public StringValidationStatus Validate(string oldName, string updatedName)
        {
            if (String.IsNullOrWhiteSpace(updatedName))
                return StringValidationStatus.NoValidationAvailable;

            // Master panels are found by name, so a name another panel holds is refused.
            if (updatedName != oldName && _masterPanelPresenter.Contains(updatedName))
                return StringValidationStatus.DuplicateName;

            return StringValidationStatus.Valid;
        }

        public void Handle(ISessionChangedMessage message)
        {
            UpdatePanelsMenuItems();
        }
    }
}
