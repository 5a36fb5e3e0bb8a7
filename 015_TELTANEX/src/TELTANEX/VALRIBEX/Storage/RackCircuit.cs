using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The circuit of one amplifier in a rack: one bandpass per output channel. Its id is the
    /// amplifier's device address.
    /// </summary>
    public class RackCircuit : ICircuit
    {
        public const string XmlTag = "RackCircuit";

        private readonly List<RackBandpass> _bandpasses = new List<RackBandpass>();
        private readonly IVenueItem _parentContainer;
        private bool _isSelected;

        public event CircuitStateChangedDelegate CircuitChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The channels get their bandpasses once the rack's template names their types
        /// (InitializeBandpasses).
        /// </summary>
        public RackCircuit(IVenueItem parentContainer, ushort deviceAddress, List<ChannelData> channels, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
            : this(parentContainer, deviceAddress)
        {
        }

        private RackCircuit(IVenueItem parentContainer, int id)
        {
            _parentContainer = parentContainer;
            Id = id;
        }

        public int Id { get; set; }

        public List<IBandpass> Bandpasses
        {
            get { return _bandpasses.ConvertAll(bp => (IBandpass)bp); }
        }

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
            get { return _bandpasses.Any(bp => !bp.IsAssociated); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }

        /// <summary>
        /// Makes the bandpasses anew, one per channel, typed by the labels in channel order; the
        /// pairings of the old ones are dropped.
        /// </summary>
        public void InitializeBandpasses(List<string> labels, List<ChannelData> channels, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
        {
            DisposeBandpasses();
            for (int i = 0; i < channels.Count && i < labels.Count; i++)
            {
                _bandpasses.Add(new RackBandpass(_parentContainer, Id, i, labels[i], channels[i], bandpassAssociated, bandpassUnassociated));
            }
        }

        public IBandpass GetBandpass(int bandpassIndex)
        {
            return bandpassIndex >= 0 && bandpassIndex < _bandpasses.Count ? _bandpasses[bandpassIndex] : null;
        }

        public RackBandpass GetBandpass(IVenueElementKey deviceKey, int channelNumber)
        {
            return _bandpasses.FirstOrDefault(bp => Equals(bp.DeviceKey, deviceKey) && bp.ChannelNumber == channelNumber);
        }

        public IBandpass GetUnassociatedBandpass(BandpassChannelTypes type)
        {
            return _bandpasses.FirstOrDefault(bp => !bp.IsAssociated && bp.Type == type);
        }

        public bool HasUnassociatedType(BandpassChannelTypes type)
        {
            return GetUnassociatedBandpass(type) != null;
        }

        /// <summary>
        /// Pairs the first free channel of the same type; null when there is none.
        /// </summary>
        public IBandpass Associate(IBandpass bandpass)
        {
            IBandpass available = GetUnassociatedBandpass(bandpass.Type);
            if (available != null)
            {
                available.AssociatedBandpass = bandpass;
            }
            return available;
        }

        public IBandpass Associate(int index, IBandpass bandpass)
        {
            IBandpass available = GetBandpass(index);
            if (available != null && !available.IsAssociated && available.Type == bandpass.Type)
            {
                available.AssociatedBandpass = bandpass;
                return available;
            }
            return null;
        }

        public bool Associate(IBandpass bandpass, IBandpass assocBandpass)
        {
            if (ContainsBandpass(bandpass) && bandpass.Type == assocBandpass.Type)
            {
                bandpass.AssociatedBandpass = assocBandpass;
                return true;
            }
            return false;
        }

        public bool ContainsBandpass(IBandpass bandpass)
        {
            return bandpass is RackBandpass && _bandpasses.Contains((RackBandpass)bandpass);
        }

        public bool HasAssociation(IBandpass bandpass)
        {
            return bandpass != null && bandpass.IsAssociated;
        }

        public void RemoveAllAssociations()
        {
            _bandpasses.ForEach(bp => bp.AssociatedBandpass = null);
        }

        public void RemoveAssociation(int index)
        {
            IBandpass bandpass = GetBandpass(index);
            if (bandpass != null)
            {
                bandpass.AssociatedBandpass = null;
            }
        }

        public int IndexOf(IBandpass bandpass)
        {
            return _bandpasses.IndexOf(bandpass as RackBandpass);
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

        public XElement ToXml()
        {
            var element = new XElement(XmlTag, new XAttribute("Id", Id));
            foreach (RackBandpass bp in _bandpasses)
            {
                element.Add(bp.ToXml());
            }
            return element;
        }

        public static RackCircuit FromXml(XElement element, IVenueItem parentContainer, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
        {
            if (element == null || element.Name.LocalName != XmlTag)
            {
                return null;
            }
            var circuit = new RackCircuit(parentContainer, Convert.ToInt32(element.Attribute("Id").Value, CultureInfo.InvariantCulture));
            foreach (XElement bpElement in element.Elements(RackBandpass.XmlTag))
            {
                circuit._bandpasses.Add(RackBandpass.FromXml(bpElement, parentContainer, bandpassAssociated, bandpassUnassociated));
            }
            return circuit;
        }

        public void Dispose()
        {
            DisposeBandpasses();
        }

        private void DisposeBandpasses()
        {
            foreach (RackBandpass bp in _bandpasses)
            {
                bp.Dispose();
            }
            _bandpasses.Clear();
        }
    }
}
