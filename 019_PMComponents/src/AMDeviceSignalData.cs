/*
 * Packages a device's name, key and position as drag-and-drop data. An instance reports itself as
 * a drag source and hands itself over as the data object. Two instances count as equal when key,
 * position and name all match.
 */
using Foundation.Interfaces;
using System;

namespace PMComponents
{
    public class AMDeviceSignalData : SourceData, IDragSource
    {
        public ushort         DevicePosition   { get; private set; }

        public AMDeviceSignalData(string deviceName,
                                  IVenueElementKey deviceKey, 
                                  ushort devicePosition) 
            : base( deviceName, deviceKey )
        {
            this.DevicePosition = devicePosition;
        }

        public override bool Equals(object obj)
        {
            // The "as" cast gives null for a null argument or any other type, and both cases then
            // return false.
            AMDeviceSignalData other = obj as AMDeviceSignalData;

            if ((other != null) && 
                (this.DeviceKey.Equals(other.DeviceKey)) && 
                (this.DevicePosition == other.DevicePosition) && 
                (this.Name == other.Name))
            {
                return true;
            }

            return false; 
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region IDragSource
        public bool IsDragSource { get { return true; } }

        public object ProvideDataObject()
        {
            // The drop target receives this same instance as its data.
            return this;
        }

        #endregion  // IDragSource
    }
}
