namespace TELTANEX.VALRIBEX.Storage
{
    #region Imports
    using System;
    using Foundation;
    using Foundation.Interfaces;
    using Utilities;
    #endregion

    /// <summary>
    /// Height, in rack units, taken up by the item with the given key.
    /// </summary>
    public class ContainerSpaceInfo : IContainerSpaceInfo, ICloneable
    {
        #region Private Member Data

        private IVenueElementKey _key;
        private double _heightUnits;
        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerSpaceInfo"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="heightUnits">The height units.</param>
        public ContainerSpaceInfo(IVenueElementKey key, double heightUnits)
        {
            _key = key;
            _heightUnits = heightUnits;
        }

        #endregion

        #region IContainerSpaceInfo Members
        /// <summary>
        /// Gets or sets the height units.
        /// </summary>
        /// <value>
        /// The height units.
        /// </value>
        public double HeightUnits 
        {
            get { return _heightUnits; }
            set 
            {
                if (value != _heightUnits)
                {
                    _heightUnits = value;
                }
            }
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public IVenueElementKey Key 
        {
            get { return _key; }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            ContainerSpaceInfo info = obj as ContainerSpaceInfo;
            if (info != null)
            {
                // Equality needs both the height and the key to match, and two null keys count as
                // equal.
                return HeightUnits.Equals(info.HeightUnits) && ((_key == null && info._key == null) || (_key != null && _key.Equals(info._key)));
            }
            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Only the key is hashed, so objects that are equal still hash alike. It throws when
            // Key is null, even though Equals allows a null key.
            return Key.GetHashCode();
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A clone of this instance.</returns>
        public object Clone()
        {
            // The key reference is shared with the clone, not copied.
            ContainerSpaceInfo result = new ContainerSpaceInfo(_key, _heightUnits);
            return result;
        }
        #endregion
    }
}
