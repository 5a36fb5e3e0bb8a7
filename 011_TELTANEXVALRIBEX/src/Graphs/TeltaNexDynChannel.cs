/*
 * Holds one channel of a dynamics graph as a list of processor curves, together with its label,
 * colour and visibility. The channel draws, attaches, readdresses and bumps addresses by first
 * doing its own part through the base control and then handing the same call to each curve in list
 * order. Attachment status and the class-ID lookup combine the channel's own parameter items with
 * those of its curves.
 */
namespace TELTANEX.VALRIBEX.Graphs
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;
    using global::Utilities;

    /// <summary>The kind of dynamics processor a dynamics graph shows.</summary>
    public enum DynGraphType
    {
        NONE,
        COMPRESSOR,
        LIMITER,
        GATE,
        AGC
    }

    /// <summary>What a mouse drag on a dynamics graph moves.</summary>
    public enum DynGraphDragType
    {
        NONE,
        POINT
    }

    /// <summary>
    /// One channel of a dynamics graph: its processor curve(s), its colour and the place of its
    /// label on the graph.
    /// </summary>
    public class TeltaNexDynChannel : TeltaNexSVControl, IEnumerable<TeltaNexDynProcessorCurve>
    {
        private List<TeltaNexDynProcessorCurve> _curves = new List<TeltaNexDynProcessorCurve>();

        public TeltaNexDynChannel()
        {
            // Channels start visible; the copy constructor then overwrites this with the source
            // channel's value.
            IsVisible = true;
        }

        /// <summary>A copy of the channel with the same settings, parameters and curves.</summary>
        public TeltaNexDynChannel(TeltaNexDynChannel channel) : this()
        {
            ParentGraph = channel.ParentGraph;
            ChannelNumber = channel.ChannelNumber;
            ChannelLabel = channel.ChannelLabel;
            ChannelColor = channel.ChannelColor;
            ChannelLabelPos = channel.ChannelLabelPos;
            IsSelected = channel.IsSelected;
            IsVisible = channel.IsVisible;
            StateVariableItems = channel.StateVariableItems;
            // The copy gets its own list holding the same curve objects, so adding or removing
            // curves on one channel leaves the other's list unchanged.
            _curves = new List<TeltaNexDynProcessorCurve>(channel._curves);
        }

        [Browsable(false)]
        public TeltaNexDynProcessorGraph ParentGraph { get; set; }

        public List<TeltaNexDynProcessorCurve> Curves
        {
            get { return _curves; }
            // A null assignment becomes an empty list, so the loops over _curves never meet a null
            // list.
            set { _curves = value ?? new List<TeltaNexDynProcessorCurve>(); }
        }

        public IEnumerator<TeltaNexDynProcessorCurve> GetEnumerator()
        {
            return _curves.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int ChannelNumber { get; set; }

        public string ChannelLabel { get; set; }

        public Color ChannelColor { get; set; }

        /// <summary>Where the channel's label box sits on the graph.</summary>
        [Browsable(false)]
        public Point ChannelLabelPos { get; set; }

        [Browsable(false)]
        public bool IsSelected { get; set; }

        [Browsable(false)]
        public bool IsVisible { get; set; }

        public override void Draw(Graphics g)
        {
            // Null curves and curves not worth drawing are skipped.
            foreach (TeltaNexDynProcessorCurve curve in _curves)
                if (curve != null && curve.IsWorthDrawing)
                    curve.Draw(g);
        }

        public override void AssessControlAttachMode()
        {
            // any records whether at least one item was counted, and missing whether any counted
            // item lacks its state variable.
            bool any = false, missing = false;
            foreach (StateVariableItem svi in StateVariableItems)
            {
                // Each of the channel's own items counts, even a null one, and a null item counts
                // as missing.
                any = true;
                missing |= svi == null || svi.SV == null;
            }
            foreach (TeltaNexDynProcessorCurve curve in _curves)
            {
                if (curve == null)
                    continue;
                foreach (StateVariableItem svi in curve.GetSVIList())
                {
                    // A curve item that is null or has id 0xFFFF is unassigned and is counted
                    // neither as present nor as missing.
                    if (svi == null || svi.svID == 0xFFFF)
                        continue;
                    any = true;
                    missing |= svi.SV == null;
                }
            }
            // Example: with no own items and one curve whose items all have id 0xFFFF, nothing is
            // counted, so the mode is Unattached. With one found item and one item lacking its
            // state variable, the mode is Detached.
            _controlAttachMode = !any ? ControlAttachMode.Unattached
                : missing ? ControlAttachMode.Detached : ControlAttachMode.Attached;
            // The alert names the channel by its label, or by "Channel" when the label is null.
            if (missing)
                s_alertBuilder.AppendLine((ChannelLabel ?? "Channel") + ": parameters not found");
        }

        public override void Attach(Storage.Object obj)
        {
            // The channel's own items attach first, then each non-null curve attaches to the same
            // object.
            base.Attach(obj);
            foreach (TeltaNexDynProcessorCurve curve in _curves)
                if (curve != null)
                    curve.Attach(obj);
        }

        public override HashSet<IVenueElementKey> GetReaddressableDeviceKeys()
        {
            HashSet<IVenueElementKey> keys = base.GetReaddressableDeviceKeys();
            // The channel's own keys are unioned with every curve's keys, so a key shared by
            // several curves appears once.
            foreach (TeltaNexDynProcessorCurve curve in _curves)
                keys.UnionWith(curve.GetReaddressableDeviceKeys());
            return keys;
        }

        public override HashSet<IVenueElementKey> GetReaddressableSubconfigKeys()
        {
            HashSet<IVenueElementKey> keys = base.GetReaddressableSubconfigKeys();
            foreach (TeltaNexDynProcessorCurve curve in _curves)
                keys.UnionWith(curve.GetReaddressableSubconfigKeys());
            return keys;
        }

        public override ushort GetClassIDFromAddress(ushort addr)
        {
            ushort classID = base.GetClassIDFromAddress(addr);
            // A class ID of 0 means nothing matched. The base lookup is tried first, then the
            // curves in order, and the loop stops at the first nonzero result.
            for (int i = 0; classID == 0 && i < _curves.Count; i++)
                classID = _curves[i].GetClassIDFromAddress(addr);
            return classID;
        }

        public override void Readdress(Dictionary<ushort, ushort> addressMap)
        {
            // Each readdress or bump goes to the channel's own items first and then to every curve
            // with the same map or amount.
            base.Readdress(addressMap);
            foreach (TeltaNexDynProcessorCurve curve in _curves)
                curve.Readdress(addressMap);
        }

        public override void Readdress(Dictionary<IQNetAddress, IQNetAddress> addressMap)
        {
            base.Readdress(addressMap);
            foreach (TeltaNexDynProcessorCurve curve in _curves)
                curve.Readdress(addressMap);
        }

        public override void BumpAddress(int bumpAmount, BumpType type)
        {
            base.BumpAddress(bumpAmount, type);
            foreach (TeltaNexDynProcessorCurve curve in _curves)
                curve.BumpAddress(bumpAmount, type);
        }
    }
}
