using System;

namespace Utilities
{
    /// <summary>
    ///     Use this attribute to indicate that an ElementEdited event 
    ///     should NOT be raised from the Edited method
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HandleUndoOnMyOwnAttribute : Attribute
    {
        /// <summary>
        /// Marker attribute with no data. Only its presence on a property matters.
        /// </summary>
        public HandleUndoOnMyOwnAttribute()
        {
        }
    }

    /// <summary>
    ///     Use this attribute to indicate that a property should 
    ///     be ignore by the marker algorithm.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreMarkerAttribute : Attribute
    {
        private bool _ignore;

        /// <summary>
        /// The flag lets a derived or overriding declaration turn the marker off explicitly by
        /// passing false.
        /// </summary>
        public IgnoreMarkerAttribute(bool ignore)
        {
            _ignore = ignore;
        }

        public bool Ignore
        {
            get { return _ignore; }
        }
    }
}
