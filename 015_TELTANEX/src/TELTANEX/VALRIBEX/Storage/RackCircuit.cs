using System;
using System.Collections.Generic;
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
    public class RackCircuit : CircuitBase<RackBandpass>
    {
        public const string XmlTag = "RackCircuit";

        private readonly IVenueItem _parentContainer;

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

        public RackBandpass GetBandpass(IVenueElementKey deviceKey, int channelNumber)
        {
            return _bandpasses.FirstOrDefault(bp => Equals(bp.DeviceKey, deviceKey) && bp.ChannelNumber == channelNumber);
        }

        public override XElement ToXml()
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

        public override void Dispose()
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
