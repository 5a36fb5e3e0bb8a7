using Foundation.Undo;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using Utilities;
using Foundation.Events;

namespace Foundation.Interfaces.Venue
{
	/// <summary>
	/// Defines the <see cref="IVenueViewModelUndo" />
	/// </summary>
	public interface IVenueViewModelUndo : ISurface
	{
		/// <summary>
		/// By default removes the view model together with its children and its model; set the
		/// flags to false to keep them.
		/// </summary>
		void Remove( IVenueObject viewModel, bool removeChildren = true, bool removeModel = true );

		#region Methods
		/// <summary>
		/// The DoAddDevicesFromToolbox
		/// </summary>
		/// <param name="toolboxItem">The <see cref="QuantityItem{IProductInfo}"/></param>
		/// <param name="dropPoint">The <see cref="Point"/></param>
		/// <param name="keys">The <see cref="IList{IVenueElementKey}"/></param>
		/// <param name="containerKey">The <see cref="IVenueElementKey"/></param>
		/// <param name="creationSettings">The <see cref="IDeviceCreationSettings"/></param>
		/// <returns>The <see cref="List{IVenueObject}"/></returns>
		List<IVenueObject> DoAddDevicesFromToolbox(QuantityItem<IProductInfo> toolboxItem, Point dropPoint, IList<IVenueElementKey> keys, IVenueElementKey containerKey, ref IDeviceCreationSettings creationSettings);

		/// <summary>
		/// Gets a value indicating whether this is the mainly active document
		/// </summary>
		bool IsMainActiveDocument { get; }

		/// <summary>
		/// The DoMoveDevicesToNewContainer
		/// </summary>
		/// <param name="items">The <see cref="IEnumerable{ISimpleVenueItem}"/></param>
		/// <param name="dropPoint">The <see cref="Point"/></param>
		/// <param name="key">The <see cref="IVenueElementKey"/></param>
		/// <param name="layerKey">The <see cref="IVenueElementKey"/></param>
		/// <returns>The <see cref="IVenueObject"/></returns>
		IVenueObject DoMoveDevicesToNewContainer( IEnumerable<ISimpleVenueItem> items, Point dropPoint, IVenueElementKey key, IVenueElementKey layerKey );
		#endregion Methods

		#region Properties
		/// <summary>
		/// Gets the _vmFactory
		/// </summary>
		IVenueViewModelFactory _vmFactory { get; }

		/// <summary>
		/// Gets the Model
		/// </summary>
		IVenueModel Model { get; }
		#endregion Properties
	}
}
