/*
 * Declares a virtual device's creation methods for processing objects, card processing objects,
 * logic objects, subconfigurations and their I/O. Each new object is placed at a Point on the
 * surface named by a screen key. Most of these methods take a snapToGrid flag that defaults to
 * true and an optional venue element key that defaults to null.
 */
using Foundation.Interfaces.Events;
using Foundation.Interfaces.Events.Messages;
using System.Collections.Generic;
using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface can be used/exposed by Plugins.
    /// </summary>
    public interface ISoundwebLondonVirtualDevice : IWirableVirtualDevice, ISupportSimpleModels
    {
        /// <summary>
        /// When ICP/DLM/?? is in AttentionMode, it wants us to provide a number for it's dynamic meters. 
        /// </summary>
        void CreateDynamicMeter(IProcessingObjectType poType, IVenueElementKey meterKey = null);
        IEnumerable<IDynamicMeterPO> DynamicMeterPOs { get; }
        IProcessingObject Create(IProcessingObjectType type, Point location, IWireSurfaceScreenKey surfaceKey, bool snapToGrid = true, IVenueElementKey key = null);
        /// <summary>
        /// Takes both a starting slot index and a card slot index. An optional buddy key defaults
        /// to null, like the element key.
        /// </summary>
        IProcessingObject CreateDefaultCardProcessingObject(IProcessingObjectType type, Point location, int startingSlotIndex, int cardSlotIndex, IWireSurfaceScreenKey surfaceKey, bool snapToGrid = true, IVenueElementKey key = null, IVenueElementKey buddyKey = null);
        /// <summary>
        /// The LogicObjectType argument selects this Create overload. Unlike the processing object
        /// overload, it also takes grid info.
        /// </summary>
        ILogicObject Create(LogicObjectType type, Point location, IGridInfo gridInfo, IWireSurfaceScreenKey surfaceKey, bool snapToGrid = true);
        ISubConfiguration CreateSubConfiguration(Point location, IGridInfo gridInfo, IWireSurfaceScreenKey surfaceKey, IVenueElementKey key=null);
        ISubConfigurationIO CreateSubConfigurationIO(Point location, IGridInfo gridInfo, IWireSurfaceScreenKey surfaceKey, SubConfigurationIOType type, IVenueElementKey key=null);
    }
}
