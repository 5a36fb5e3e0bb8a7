/*
 * Contracts for a model of hubs, channels and markers, and a visitor scheme that runs operations
 * on nodes. Each IAKG4Node accepts an IAKGNodeVisitor, and an operation factory returns one
 * visitor for each VELROVELNodeOperation. The Visit overloads cover a hub, a hub slot or a non-hub
 * node, and each returns a bool. Property items tie an ID to a node. Saving and loading go through
 * a file-operation strategy that can be swapped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using Utilities;

namespace Foundation.Interfaces.VELROVEL
{
	public interface IAKGDeviceModel
    {
        ObservableCollection<IAKG4Node> AllHUBs { get; }
		ObservableCollection<IAKGDevice> AllChannels { get; }
		void UpdateVELROVELDeviceModel();
        /// <summary>
        /// A channel can be removed by address alone or, with the next overload, by address plus
        /// slot.
        /// </summary>
        void RemoveHub(UInt16 address);
        void RemoveChannel(UInt16 address);
        void RemoveChannel(UInt16 address,int slot);
        Boolean IsReceiver(IAKGDevice device);
        Boolean IsTransmitter(IAKGDevice device);
        ObservableCollection<IAKGDeviceMarker> DeviceMarkers { get; }
        /// <summary>
        /// IsADD tells the implementation whether the marker is being added.
        /// </summary>
        void UpdateDeviceMarker(IAKGDeviceMarker marker,bool IsADD);
        IEnviromScanData EnvScanData { get; }
        void UpdateEnvScanData(IEnviromScanData newData);
    }
	
    public interface IAKGSvRegistrar
    {
        /// <summary>
        /// Calls that omit hubID pass 0.
        /// </summary>
        void Register(UInt16 deviceID, UInt16 hubID = 0);
		void RegisterDevice(IAKG4Node device);
    }
	
	public interface IAKGNHNode : IAKG4Node, ICannotBePastedOnNewSurface
	{
        UInt16 AssociatedHubAddress { get; set; }
		string BandVariantInformation { get;set;}
		IAKGPropertyItem SlotIndex { get; set; }
        string BandName { get; set; }
	}
	
	public interface IAKGHubNode: IAKG4Node
	{
        List<IAKGPropertyItem> SlotItems { get; }
	}

	public interface IAKG4ScreenFactory
	{
		IWindowViewModel CreateVELROVEL4Screen(ScreenMode mode);
        
        IWindowViewModel CreateVELROVELSubScreen(ScreenMode mode);
    }
	
	public interface IAKGNodeVisitor
    {
        bool Visit(IAKGHubNode node);
        bool Visit(IAKGNHNode node,UInt16 nodeAddress);
		bool Visit(UInt16 classID, IAKGHubNode hub, Int32 slot, UInt16 nodeAddress);
		bool Visit(IAKGHubNode node, byte slotindex);
        /// <summary>
        /// Besides the bool result, this overload returns a domain address, a slot index and a hub
        /// address through out parameters. All three are UInt16, even though the slot comes in as a
        /// byte.
        /// </summary>
        bool Visit(IAKGHubNode hub, byte _slotIndex, IAKGSVObject obj, out UInt16 domainaddress, out UInt16 slotindex, out UInt16 hubaddress);
	}
	
    public interface IAKG4Node : INode
	{
		void Accept(IAKGNodeVisitor visitor);
	}
	
	/// <summary>
	/// Because each item is also an IComparer, a list of items such as a hub's SlotItems can be
	/// sorted with an item as the comparer.
	/// </summary>
	public interface IAKGPropertyItem : IComparer<IAKGPropertyItem>
	{
		Int32 ID { get; set; }
		IAKG4Node Device { get; set; }
	}
	
	public interface IAKGPropertyItemFactory
	{
		IAKGPropertyItem CreatePropertyItem(Int32 id, VELROVELPropertyType type,IAKG4Node node = null);
		
	}
	
	public interface IAKGVirtualDevice
	{
		string Name { get; set; }
		UInt16 ClassID { get; set; }
		List<IAKGDevice> Devics { get;}
	}
	
	public interface IAKGNodeOperationFactory
    {
        IAKGNodeVisitor GetOperation(VELROVELNodeOperation operation);
    }

    public interface ISlotUpdate : IAKGNodeVisitor
    {
        /// <summary>
        /// Adds a slot-update overload that takes a node address, alongside the inherited Visit
        /// overloads.
        /// </summary>
        bool Visit(IAKGHubNode node, byte slotindex, UInt16 nodeAddress);
    }

	public interface IChannelUIData
	{
		int ChannelRowFontSize { get; set; }
	}

	public interface IFileOperation
	{
		void Save();
		void Load();
	}

	public interface IPerformer
	{
		/// <summary>
		/// The file operation is set as a strategy, either through this method or through the
		/// OperationStrategy property.
		/// </summary>
		void SetDataStratagy(IFileOperation operationtype);
		IFileOperation OperationStrategy { get; set; }
		bool PerformSaveOperation();
		bool PerformLoadOperation();
	}

	public interface IPresetItem
	{
		int SVValue { get; set; }
		string Name { get; set; }
		bool Selected { get; set; }
		enumTsmiType TsmiType { get; set; }
	}

	public interface ISessionData
	{
		ScreenMode SavedScreenMode { get; set; }
	}
}
