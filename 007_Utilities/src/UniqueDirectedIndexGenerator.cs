using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Hands out unique ints from [min, max], starting at min when ascending and at max when
    /// descending. Invariant: every index between the start and _nextAvailableIndex is taken, so
    /// the next index is the first free one in the direction. At the far bound it may itself be
    /// taken.
    /// </summary>
    public class UniqueDirectedIndexGenerator : IUniqueDirectedIndexGenerator, ILinqXml
    {
        #region Subclasses

        //This exception is thrown when the index generator has no more available indices.
        private class AllIndicesTakenException : Exception
        {
            public override string Message
            {
                get
                {
                    return "Tried to take next available index using a UniqueSmallestIndexGenerator when there were no " +
                        "more indices left.  This means that the range of values for the number generator was already " +
                        "completely taken.  Either too many indices are being taken, the range is too small, or there " +
                        "were indices that were intended to be released.";
                }
            }

            public AllIndicesTakenException() { }
        }

        #endregion //Subclasses

        #region Constants
        public const string XML_INDEX_GENERATOR = "Index_Generator";
        private const string XML_TAKEN_INDICES = "Taken_Indices";
        private const string XML_INDEX = "Index";
        private const string XML_NEXT_AVAILABLE_INDEX = "Next_Available_Index";
        private const string XML_MIN = "Min";
        private const string XML_MAX = "Max";
        private const string XML_DIRECTION = "Direction";
        #endregion //Constants

        #region Variables

        private HashSet<Int32> _takenIndices;
        private Int32 _nextAvailableIndex;
        private Int32 _min;
        private Int32 _max;
        private ListSortDirection _direction;

        #endregion //Variables

        #region Constructor

        //Creates an index generator that generates indices in the range [min - max].
        public static IUniqueDirectedIndexGenerator CreateUniqueSmallestIndexGenerator(Int32 min = 0, Int32 max = Int32.MaxValue, ListSortDirection direction = ListSortDirection.Ascending)
        {
            return new UniqueDirectedIndexGenerator(min, max, direction);
        }

        public static IUniqueDirectedIndexGenerator CreateUniqueSmallestIndexGenerator(XElement xml)
        {
            return new UniqueDirectedIndexGenerator(xml);
        }

        //Constructor used when reading in from XML.
        public UniqueDirectedIndexGenerator()
        {
            _takenIndices = new HashSet<Int32>();
        }
        public UniqueDirectedIndexGenerator(XElement xml)
            : this()
        {
            FromXml(xml);
        }

        //Constructor called by the factory methods.
        public UniqueDirectedIndexGenerator(Int32 min, Int32 max, ListSortDirection direction)
            : this()
        {
            // The range must hold at least two values. Only an assertion checks this; the fields
            // are assigned either way.
            TelnetLog.Assert(max > min, "The range specified is invalid.");
            _nextAvailableIndex = (direction == ListSortDirection.Ascending) ? min : max;
            _min = min;
            _max = max;
            _direction = direction;
        }
        #endregion //Constructor

        #region Public Methods

        public Int32 NextAvailableIndex { get { return _nextAvailableIndex; } }
        public Boolean IsFull
        {
            get
            {
                // By the invariant, the next index is taken only when every index in the range is
                // taken.
                return (!IsIndexAvailable(_nextAvailableIndex));
            }
        }

        //Takes the next available index as specified by the selected ListSortDirection
        public Int32 TakeNextAvailableIndex()
        {
            Int32 index = _nextAvailableIndex;
            // Throws rather than returning false when no index is free.
            Boolean res = TryTakeIndex(index);

            if (!res)
            {
                throw new AllIndicesTakenException();
            }
            return index;
        }

        //Takes the next available index as specified by the selected ListSortDirection
        public Boolean TryTakeNextAvailableIndex(out Int32 index)
        {
            index = _nextAvailableIndex;
            Boolean res = TryTakeIndex(index);

            if (res)
            {
                return true;
            }
            return false;
        }

        //Takes the specified index.
        public Boolean TryTakeIndex(Int32 index)
        {
            // Any in-range index may be taken, not just the next one. Taking an index ahead of the
            // next one leaves the next index where it is. Example: ascending over 0..3, take 0 and
            // 1 (next is 2), then take 3; next stays 2.
            if (IsIndexAvailable(index))
            {
                _takenIndices.Add(index);
                SetNextAvailableIndex();
                return true;
            }
            return false;
        }

        //Returns true if the specified index is available and within the range of indices for this generator.
        private Boolean IsIndexAvailable (Int32 index)
        {
            return (!_takenIndices.Contains(index) && isIndexInBounds(index));
        }

        private Boolean isIndexInBounds (Int32 index)
        {
            return (index >= _min && index <= _max);
        }

        public Boolean TryTakeIndices(IEnumerable<Int32> indices)
        {
            foreach (Int32 index in indices)
            {
                // Every index is checked before any is taken, so a failure leaves the set
                // unchanged. Duplicates inside the argument are not rejected: {5, 5} succeeds and
                // takes 5 once.
                if (_takenIndices.Contains(index) || !isIndexInBounds(index))
                {
                    return false;
                }
            }
            _takenIndices.UnionWith (indices);
            SetNextAvailableIndex ();
            return true;
        }

        //Releases the specified index.
        public void ReleaseIndex(Int32 index)
        {
            if (_takenIndices.Contains(index))
            {
                // Moves the next index back toward the start so a freed index is reused first.
                // Example: ascending with next 7, releasing 3 makes next 3. An index that is not
                // taken is ignored.
                _nextAvailableIndex = (_direction == ListSortDirection.Ascending) ? Math.Min(_nextAvailableIndex, index) : Math.Max (_nextAvailableIndex, index);
                _takenIndices.Remove(index);
            }
        }

        /// <summary>
        /// Accepts only UInt16 values, so only indices 0 to 65535 can be released this way.
        /// </summary>
        public void ReleaseIndices(IEnumerable<UInt16> indices)
        {
            foreach(UInt16 index in indices)
            {
                ReleaseIndex(index);
            }
        }

        /// <summary>
        /// The far bound is excluded so the scan stops on it instead of stepping past it. This also
        /// means index + 1 never overflows when max is Int32.MaxValue.
        /// </summary>
        private bool IsSubsequentIndexInBounds (int index)
        {
            // If ascending, we want indices less than max.  Just to be safe, we want
            // to make sure those indices are greater than min.
            if (_direction == ListSortDirection.Ascending)
            {
                return (index >= _min && index < _max);
            }
            // If descending, we want indices greater than min.  Just to be safe,
            // we want to make sure those indices are less than max.
            return (index > _min && index <= _max);
        }

        private int getSubsequentIndex (int index)
        {
            // If ascending, we increment by 1 (going towards max)
            // If descending, we decrement by 1 (going towards min)
            return (_direction == ListSortDirection.Ascending) ? index + 1 : index - 1;
        }

        private void SetNextAvailableIndex ()
        {
            // While the available index is taken, and we still have indices left to check
            while (_takenIndices.Contains(_nextAvailableIndex) && IsSubsequentIndexInBounds(_nextAvailableIndex))
            {
                _nextAvailableIndex = getSubsequentIndex (_nextAvailableIndex);
            }
        }

        #endregion //Public Methods

        #region Public Methods

        //Resets this UniqueDirectedIndexGenerator to the original "new" state.
        public void Reset()
        {
            // Range and direction are kept; only taken indices and the next index return to their
            // initial state.
            _takenIndices.Clear();
            _nextAvailableIndex = (_direction == ListSortDirection.Ascending) ? _min : _max;
        }

        #endregion //Public Methods

        #region Serialization

        private XElement SetToXml(HashSet<Int32> set)
        {
            XElement takenSetXml = new XElement(XML_TAKEN_INDICES);
            foreach (Int32 index in set)
            {
                takenSetXml.Add(new XElement(XML_INDEX, index));
            }
            return takenSetXml;
        }

        private HashSet<Int32> SetFromXml(XElement setXml)
        {
            HashSet<Int32> takenIndices = new HashSet<Int32>();
            // Every child element is read as an index, whatever its name.
            foreach (XElement index in setXml.Elements())
            {
                takenIndices.Add(Int32.Parse(index.Value));
            }
            return takenIndices;
        }

        public virtual XElement ToXml()
        {
            XElement indexGeneratorXml = new XElement(XML_INDEX_GENERATOR);
            indexGeneratorXml.Add(SetToXml(this._takenIndices));
            indexGeneratorXml.SetAttributeValue(XML_NEXT_AVAILABLE_INDEX, _nextAvailableIndex);
            indexGeneratorXml.SetAttributeValue(XML_MIN, _min);
            indexGeneratorXml.SetAttributeValue(XML_MAX, _max);
            // The direction is written as a number; Enum.Parse accepts numeric strings, so it
            // reads back correctly.
            indexGeneratorXml.SetAttributeValue(XML_DIRECTION, (UInt16)_direction);
            return indexGeneratorXml;
        }
        public virtual void FromXml(XElement r)
        {
            // Every element and attribute must be present, or this throws. The next index is taken
            // as stored, not recomputed from the taken set.
            _takenIndices = SetFromXml(r.Element(XML_TAKEN_INDICES));
            _nextAvailableIndex = Int32.Parse(r.Attribute(XML_NEXT_AVAILABLE_INDEX).Value);
            _min = Int32.Parse(r.Attribute(XML_MIN).Value);
            _max = Int32.Parse(r.Attribute(XML_MAX).Value);
            _direction = (ListSortDirection)Enum.Parse (typeof(ListSortDirection), r.Attribute(XML_DIRECTION).Value);
        }

        #endregion Serialization
    }
}
