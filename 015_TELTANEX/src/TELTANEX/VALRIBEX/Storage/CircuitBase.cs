using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Holds the bandpasses of one circuit, in construction order, and links each to another
    /// bandpass of the same type. Position in the list is the bandpass index used by
    /// GetBandpass, Associate(int, ...) and IndexOf. Speaker and rack circuits share it.
    /// </summary>
    public abstract class CircuitBase<TBandpass> : ICircuit where TBandpass : class, IBandpass
    {
        protected readonly List<TBandpass> _bandpasses = new List<TBandpass>();

        private bool _isSelected = false;

        public event CircuitStateChangedDelegate CircuitChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }

        public List<IBandpass> Bandpasses
        {
            // Returns a new list on every call, so adding to or removing from the result does not
            // change the circuit.
            get { return _bandpasses.ConvertAll(bp => (IBandpass)bp); }
        }

        /// <summary>
        /// Builds a fresh list in bandpass order, so the first entry of a given type is always the
        /// one with the lowest index.
        /// </summary>
        public List<IBandpass> UnassociatedBandpasses
        {
            get { return _bandpasses.Where(bp => !bp.IsAssociated).Cast<IBandpass>().ToList(); }
        }

        public int NumberOfBandpasses
        {
            get { return _bandpasses.Count; }
        }

        public bool HasAssociatedBandpass
        {
            get { return _bandpasses.Any(bp => bp.IsAssociated); }
        }

        public bool HasUnassociatedBandpass
        {
            get { return _bandpasses.Any(bandpass => !bandpass.IsAssociated); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        ///     Associate the bandpass
        /// </summary>
        /// <param name="bandpass">Bandpass to associate with one of the circuit's bandpasses</param>
        /// <returns>IBandpass that was associated, else null</returns>
        public IBandpass Associate(IBandpass bandpass)
        {
            // find a compatible bandpass that is not already associated
            IBandpass availableBandpass = GetUnassociatedBandpass(bandpass.Type);

            if (availableBandpass != null)
            {
                availableBandpass.AssociatedBandpass = bandpass;
                return availableBandpass;
            }

            return null;
        }

        /// <summary>
        ///     Associate the bandpass at the given index with the given bandpass
        /// </summary>
        /// <param name="index">Index to associate bandpass at</param>
        /// <param name="bandpass">Bandpass to associate with the circuit's bandpass</param>
        /// <returns>IBandpass that was associated, else null</returns>
        public IBandpass Associate(int index, IBandpass bandpass)
        {
            IBandpass availableBandpass = GetBandpass(index);

            if (availableBandpass != null && !availableBandpass.IsAssociated && availableBandpass.Type == bandpass.Type)
            {
                availableBandpass.AssociatedBandpass = bandpass;
                return availableBandpass;
            }

            return null;
        }

        /// <summary>
        ///     Associate the bandpass with the given bandpass
        /// </summary>
        /// <param name="bandpass">Bandpass to be associated (must belong to the circuit)</param>
        /// <param name="assocBandpass">Bandpass to be associated with the circuit's bandpass</param>
        /// <returns>True if bandpass can be associated with the circuit's bandpass</returns>
        public bool Associate(IBandpass bandpass, IBandpass assocBandpass)
        {
            if (ContainsBandpass(bandpass) && bandpass.Type == assocBandpass.Type)
            {
                bandpass.AssociatedBandpass = assocBandpass;
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Determine if the bandpass belongs to the circuit
        /// </summary>
        public bool ContainsBandpass(IBandpass bandpass)
        {
            // The list check works through the bandpass's Equals, which compares references. A
            // different bandpass of the same type is therefore not counted as contained.
            return bandpass is TBandpass && _bandpasses.Contains((TBandpass)bandpass);
        }

        /// <summary>
        ///     Get the circuit's bandpass at the given index
        /// </summary>
        /// <returns>A bandpass if the index is within the circuit's range, else null</returns>
        public IBandpass GetBandpass(int bandpassIndex)
        {
            if (bandpassIndex >= 0 && bandpassIndex < _bandpasses.Count)
            {
                return _bandpasses[bandpassIndex];
            }

            return null;
        }

        /// <summary>
        ///     Get the first unassociated bandpass matching the given bandpass type
        /// </summary>
        public IBandpass GetUnassociatedBandpass(BandpassChannelTypes type)
        {
            return UnassociatedBandpasses.FirstOrDefault(bp => bp.Type == type);
        }

        /// <summary>
        ///     Determines if the given bandpass is being used
        /// </summary>
        public bool HasAssociation(IBandpass bandpass)
        {
            // A null bandpass counts as not associated.
            return bandpass != null ? bandpass.IsAssociated : false;
        }

        /// <summary>
        ///     Determines whether or not there is a bandpass of the given type that is not associated
        /// </summary>
        public bool HasUnassociatedType(BandpassChannelTypes type)
        {
            return GetUnassociatedBandpass(type) != null;
        }

        /// <summary>
        ///     Makes all the circuit's bandpasses refer to no device
        /// </summary>
        public void RemoveAllAssociations()
        {
            // Clears every link, including bandpasses that were already free.
            _bandpasses.ForEach(bandpass => bandpass.AssociatedBandpass = null);
        }

        /// <summary>
        ///     Remove the association of the bandpass at the given index if it exists
        /// </summary>
        public void RemoveAssociation(int index)
        {
            IBandpass bandpass = GetBandpass(index);

            if (bandpass != null)
            {
                bandpass.AssociatedBandpass = null;
            }
        }

        public void Select()
        {
            IsSelected = true;

            if (CircuitChanged != null)
            {
                CircuitChanged(this);
            }
        }

        public void Unselect()
        {
            IsSelected = false;

            if (CircuitChanged != null)
            {
                CircuitChanged(this);
            }
        }

        public override string ToString()
        {
            return "Circuit " + Id;
        }

        /// <summary>
        /// -1 for a bandpass not of this circuit, because matching is by reference.
        /// </summary>
        public int IndexOf(IBandpass bandpass)
        {
            return _bandpasses.IndexOf(bandpass as TBandpass);
        }

        public abstract XElement ToXml();

        public virtual void Dispose()
        {
            foreach (TBandpass bp in _bandpasses)
            {
                bp.Dispose();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
