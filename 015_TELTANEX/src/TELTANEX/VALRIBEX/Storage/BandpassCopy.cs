/*
 * Keeps a bandpass's circuit, index, type and Guid, plus its partner's index, circuit and
 * container path when built with the second constructor. Copies compare by value over every field.
 */
using System;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// What is kept of a bandpass across a copy or a rebuild of its circuits: its place, its type
    /// and, when paired, the place of its partner, so the pairing can be made again.
    /// </summary>
    public class BandpassCopy : IEquatable<BandpassCopy>
    {
        public BandpassCopy(int circuitId, int index, string type, Guid guid)
        {
            CircuitId = circuitId;
            Index = index;
            Type = type;
            Guid = guid;
        }

        /// <summary>
        /// Chains to the basic constructor and sets HasAssociation; the basic form leaves it false,
        /// with the partner fields at 0 and null.
        /// </summary>
        public BandpassCopy(int circuitId, int index, string type, int associatedBandpassIndex, int associatedCircuitId, string associatedContainerPath, Guid guid)
            : this(circuitId, index, type, guid)
        {
            HasAssociation = true;
            AssociatedBandpassIndex = associatedBandpassIndex;
            AssociatedCircuitId = associatedCircuitId;
            AssociatedContainerPath = associatedContainerPath;
        }

        public int CircuitId { get; private set; }
        public int Index { get; private set; }
        public string Type { get; private set; }
        public Guid Guid { get; private set; }
        public bool HasAssociation { get; private set; }
        public int AssociatedBandpassIndex { get; private set; }
        public int AssociatedCircuitId { get; private set; }
        public string AssociatedContainerPath { get; private set; }

        public bool Equals(BandpassCopy other)
        {
            // The string fields compare by value with ==, not by reference.
            return other != null && other.CircuitId == CircuitId && other.Index == Index && other.Type == Type && other.Guid == Guid
                && other.HasAssociation == HasAssociation && other.AssociatedBandpassIndex == AssociatedBandpassIndex
                && other.AssociatedCircuitId == AssociatedCircuitId && other.AssociatedContainerPath == AssociatedContainerPath;
        }

        public override bool Equals(object obj)
        {
            // A null or non-BandpassCopy object becomes null, which the typed Equals treats as
            // unequal.
            return Equals(obj as BandpassCopy);
        }

        public override int GetHashCode()
        {
            // Uses only fields that Equals also compares, so equal copies hash alike; a CircuitId
            // of 2 contributes 794 before the XORs.
            return (CircuitId * 397) ^ Index ^ Guid.GetHashCode();
        }
    }
}
