/*
 * Panel association contracts. The base holds custom, master and auto panel collections, returns
 * selected and attached panels and the selected count, and finds an assigned panel by name within
 * a given collection. The room variant adds launching and closing panels for a room model,
 * launching a device panel, adding a room panel by type, updating auto panels and mapping room
 * panel types to form ids.
 */
using Caliburn.Micro;
using Foundation.Enumerations;
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IAssociatePanels : IDisposable
    {
         BindableCollection<IPanelAssignmentModel> CustomPanels { get; }
         BindableCollection<IPanelAssignmentModel> MasterPanels { get; }  
         BindableCollection<IPanelAssignmentModel> AutoPanels { get; }
         IEnumerable<IPanelAssignmentModel> GetSelectedPanels();
         IEnumerable<IPanelAssignmentModel> GetAttachedPanels();
         void SetAttachedPanels(IEnumerable<IPanelAssignmentModel> panels);
         int SelectedPanelsCount { get; }
         PanelEditorProperty PanelAssignment { get; set; }
         IPanelAssignmentModel GetAssignedPanel(string panelName, BindableCollection<IPanelAssignmentModel> panels);
    }


    public interface IAssociateRoomPanels : IAssociatePanels, IDisposable
    {
        void LaunchPanel(IPanelAssignmentModel panelItem, IRoomModel model);
        void UpdateAutoPanels(bool isAssociatedDevicesHaveEq);
        void LaunchDevicePanel(IVenueDevice device);
        void CloseAllPanels(IRoomModel roomModel);
        void AddRoomPanel(IRoomModel roomModel, RoomPanelType panelType);
        Dictionary<RoomPanelType, Utilities.FormId> RoomPanelIds { get; }
    }
}
