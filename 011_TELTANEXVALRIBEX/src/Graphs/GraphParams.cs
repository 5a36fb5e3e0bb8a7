namespace TELTANEX.VALRIBEX.Graphs
{
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// Base of the parameter sets that take their items from a buddy set: the set's ids, in the
    /// group's order, fill the items in the order Slots gives (0xFFFF and missing ids leave an
    /// item out).
    /// </summary>
    public abstract class BuddyGraphParams : GraphParamBase
    {
        protected abstract int SlotCount { get; }

        protected abstract void SetSlot(int slot, StateVariableItem svi);

        public override void AttachBuddies(ISVBuddiesBase svBuddies, Object obj)
        {
            int[] ids = svBuddies != null ? svBuddies.BuddySVIDs : null;
            int offset = 0;
            // a set that starts with the channel's primary does not give it to a band
            if (ids != null && ids.Length > SlotCount)
                offset = ids.Length - SlotCount;
            for (int slot = 0; slot < SlotCount; slot++)
            {
                int i = slot + offset;
                ushort id = (ids != null && i < ids.Length) ? (ushort)ids[i] : uBogus;
                SetSlot(slot, id == uBogus ? null : CreateSVIFromSVID(obj, id));
            }
        }
    }

    /// <summary>The items of one parametric EQ band.</summary>
    public class PEQ_Params : BuddyGraphParams
    {
        public StateVariableItem _ActiveSVI;
        public StateVariableItem _FrequencySVI;
        public StateVariableItem _GainSVI;
        public StateVariableItem _QSVI;
        public StateVariableItem _SlopeSVI;
        public StateVariableItem _FilterTypeSVI;

        protected override int SlotCount
        {
            get { return 6; }
        }

        protected override void SetSlot(int slot, StateVariableItem svi)
        {
            switch (slot)
            {
                case 0: _ActiveSVI = svi; break;
                case 1: _FrequencySVI = svi; break;
                case 2: _GainSVI = svi; break;
                case 3: _QSVI = svi; break;
                case 4: _SlopeSVI = svi; break;
                default: _FilterTypeSVI = svi; break;
            }
        }
    }

    /// <summary>A parameter set kept as one array of items, in its group's order.</summary>
    public abstract class ItemGraphParams : BuddyGraphParams
    {
        public readonly StateVariableItem[] Items;

        protected ItemGraphParams(int count)
        {
            Items = new StateVariableItem[count];
        }

        protected override int SlotCount
        {
            get { return Items.Length; }
        }

        protected override void SetSlot(int slot, StateVariableItem svi)
        {
            Items[slot] = svi;
        }
    }

    /// <summary>The items of one crossover (bandpass), in XoverConfigSVs order.</summary>
    public class Bandpass_Params : ItemGraphParams
    {
        public Bandpass_Params() : base(7)
        {
        }
    }

    /// <summary>The items of one de-esser: active, frequency, threshold.</summary>
    public class DeEsser_Params : ItemGraphParams
    {
        public DeEsser_Params() : base(3)
        {
        }
    }

    /// <summary>The items of one FIR/IIR filter, in TeltaNexFIRCurve.FirSVs order.</summary>
    public class FIRIIR_Params : ItemGraphParams
    {
        public FIRIIR_Params() : base(6)
        {
        }
    }
}

namespace TELTANEX.VALRIBEX.Graphs
{
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// The items of one dynamics processor (compressor, limiter, gate, AGC). A buddy set gives
    /// them in this order: active, threshold, ratio, knee, attack, hold, release, gain, range,
    /// peak stop plus, overshoot, target, window, limiter threshold.
    /// </summary>
    public class DynProcessorGraphParams : BuddyGraphParams
    {
        public StateVariableItem ActiveSVI { get; set; }
        public StateVariableItem ThresholdSVI { get; set; }
        public StateVariableItem RatioSVI { get; set; }
        public StateVariableItem KneeSVI { get; set; }
        public StateVariableItem AttackSVI { get; set; }
        public StateVariableItem HoldSVI { get; set; }
        public StateVariableItem ReleaseSVI { get; set; }
        public StateVariableItem GainSVI { get; set; }
        public StateVariableItem RangeSVI { get; set; }
        public StateVariableItem PeakStopPlusSVI { get; set; }
        public StateVariableItem OvershootSVI { get; set; }
        public StateVariableItem TargetSVI { get; set; }
        public StateVariableItem WindowSVI { get; set; }
        public StateVariableItem LimiterThresholdSVI { get; set; }

        /// <summary>The items in the buddy set's order.</summary>
        public StateVariableItem[] Items
        {
            get
            {
                return new[] { ActiveSVI, ThresholdSVI, RatioSVI, KneeSVI, AttackSVI, HoldSVI, ReleaseSVI, GainSVI,
                    RangeSVI, PeakStopPlusSVI, OvershootSVI, TargetSVI, WindowSVI, LimiterThresholdSVI };
            }
        }

        protected override int SlotCount
        {
            get { return 14; }
        }

        protected override void SetSlot(int slot, StateVariableItem svi)
        {
            switch (slot)
            {
                case 0: ActiveSVI = svi; break;
                case 1: ThresholdSVI = svi; break;
                case 2: RatioSVI = svi; break;
                case 3: KneeSVI = svi; break;
                case 4: AttackSVI = svi; break;
                case 5: HoldSVI = svi; break;
                case 6: ReleaseSVI = svi; break;
                case 7: GainSVI = svi; break;
                case 8: RangeSVI = svi; break;
                case 9: PeakStopPlusSVI = svi; break;
                case 10: OvershootSVI = svi; break;
                case 11: TargetSVI = svi; break;
                case 12: WindowSVI = svi; break;
                default: LimiterThresholdSVI = svi; break;
            }
        }
    }

    /// <summary>Which widget panels follow a graph: those of its kind of curve.</summary>
    public enum WidgetCollaborationType
    {
        PARAMETRIC,
        BANDPASS,
        DYNAMIC,
        DE_ESSER,
        FIR
    }

    /// <summary>Carries the curve a graph has selected.</summary>
    public class CurveSelectionEventArgs : System.EventArgs
    {
        public readonly TeltaNexEQCurve _curve;

        public CurveSelectionEventArgs(object graph, TeltaNexEQCurve curve)
        {
            _curve = curve;
        }
    }

    /// <summary>
    /// Stands for a frequency parameter where a graph has none attached: it formats and parses
    /// the graph's frequency limits.
    /// </summary>
    public class BogusFreqSV : StateVariable
    {
        public BogusFreqSV() : base(0, 0xFFFF, null)
        {
            UnitType = Foundation.eSvUnits.Hertz;
            Min = 20.0;
            Max = 20200.0;
        }
    }

    /// <summary>Stands for a gain parameter where a graph has none attached.</summary>
    public class BogusGainSV : StateVariable
    {
        public BogusGainSV() : base(0, 0xFFFF, null)
        {
            UnitType = Foundation.eSvUnits.Gain;
            Min = -100.0;
            Max = 40.0;
        }
    }
}
