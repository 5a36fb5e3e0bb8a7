/*
 * Adds or removes a list of node keys on a named master panel as an undoable command. The isAdd
 * flag chooses what Execute does, and Unexecute does the reverse. Either direction goes through
 * MasterControlPanelManager. It then relaunches the panel through the presenter and, when a
 * gallery view model was given, refreshes that model's panel menu items.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;

namespace ControlPanels
{
    public class UndoMasterPanelDevice : ICommand
    {
        private string _panelName;
        private List<IVenueElementKey> _nodes;
        private IMasterPanelGalleryViewModel _masterPanelGalleryViewModel;
        private MasterPanelPresenter _masterPanelPresenter;
        private bool _isAdd;

        /// <summary>
        /// The panel name and node list are required. The gallery view model is optional, and isAdd
        /// defaults to true. The presenter singleton is captured once here.
        /// </summary>
        public UndoMasterPanelDevice(string panelName, List<IVenueElementKey> nodes, IMasterPanelGalleryViewModel masterPanelGalleryViewModel = null, bool isAdd = true)
        {
            if (panelName == null || nodes == null)
            {
                throw new System.ArgumentNullException("UndoMasterPanelDevice constructor.");
            }
            _panelName = panelName;
            _nodes = nodes;
            _masterPanelGalleryViewModel = masterPanelGalleryViewModel;
            _masterPanelPresenter = MasterPanelPresenter.Instance;
            _isAdd = isAdd;
        }

        public virtual bool Execute()
        {
            if (_isAdd)
            {
                AddDevice();
            }
            else
            {
                RemoveDevices();
            }
            return true;
        }

        public virtual bool Unexecute()
        {
            if (_isAdd)
            {
                RemoveDevices();
            }
            else
            {
                AddDevice();
            }
            return true;
        }

        protected void AddDevice()
        {
            MasterControlPanelManager.Instance.AddDevices(_panelName, _nodes);
            UpdateMasterPanelGallery();
        }

        protected void RemoveDevices()
        {
            MasterControlPanelManager.Instance.RemoveDevices(_panelName, _nodes);
            UpdateMasterPanelGallery();
        }

        private void UpdateMasterPanelGallery()
        {
            ClosePanelIfActive(_panelName);
            if (_masterPanelGalleryViewModel != null)
            {
                _masterPanelGalleryViewModel.UpdatePanelsMenuItems();
            }
        }

        /// <summary>
        /// Passes the name straight to the presenter's query-and-relaunch call, with no
        /// active-panel check at this level.
        /// </summary>
        private void ClosePanelIfActive(string panelName)
        {
            _masterPanelPresenter.QueryThenRelaunchPanel(panelName);
        }
    }
}
