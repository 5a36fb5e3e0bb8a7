using System.Collections.Generic;
using System.Windows;
using Foundation.Enumerations;
using Foundation.Interfaces;

namespace Venue.ViewModels
{
    /// <summary>
    /// A layer that is shown in a screen of its own (a building's canvas) rather than on the venue
    /// surface.
    /// </summary>
    public interface ILayerWithOwnView : ILayer
    {
    }

    /// <summary>
    /// A venue item that can be flipped or rotated within the bounds of the whole selection.
    /// </summary>
    public interface ITransform : IVenueObject
    {
        void Transform(TransformOperations type, Rect bounds);
    }

    /// <summary>
    /// The key of a building's canvas screen: the building's venue element key.
    /// </summary>
    public class BuildingMultiKey : IBuildingMultiKey, IVenueElementMultiKey, IMultiKey
    {
        private readonly HashSet<object> _keys;

        public BuildingMultiKey(IVenueElementKey buildingKey)
        {
            _keys = new HashSet<object> { buildingKey };
        }

        public HashSet<object> Keys
        {
            get { return _keys; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as BuildingMultiKey;
            return other != null && _keys.SetEquals(other._keys);
        }

        public override int GetHashCode()
        {
            var hash = 0;
            foreach (var key in _keys)
            {
                hash ^= key.GetHashCode();
            }
            return hash;
        }
    }
}
