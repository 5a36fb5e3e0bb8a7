/*
 * Stores per-circuit filter lists, overall gain, fine delay, polarity and a filters-enabled flag
 * in a dictionary keyed by circuit id, alongside one coarse delay and one crossover value shared
 * by all circuits. Data comes in three ways: parsed from XML by ReadLACInfo, given by callers
 * through AddLACFilterData, or pulled from amplifier state variables through
 * PullAssociatedLACDataFromArray and PullLAC_Data. It goes out as XML through WriteLACData, or to
 * amplifier state variables through PushAllLACDataToAmps, which pushes polarity, then delay, then
 * EQ. Crossover and throw calls forward to the SpeakerTuningData given at construction, while
 * _lacCrossover keeps the crossover the stored data belongs to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public class LACDataHelper : IDisposable
    {
        /// <summary>
        /// These are the tag names ReadLACInfo looks for as literals: "LACCircuitData" as the
        /// container and "CircID" for each circuit element.
        /// </summary>
        public static class LacXmlTags
        {
            public const String CircId = "CircID";
            public const String ID = "id";
            public const String LACCircuitData = "LACCircuitData";
        }

        /// <summary>
        /// This is a value type, so lists hold copies and a caller edits its own copy. Note that
        /// new LACFilterData() zero-initialises every field (Type null, Enable false) instead of
        /// using the defaults of the constructor below.
        /// </summary>
        public struct LACFilterData
        {
            /// <summary>
            /// With no arguments given, the filter is an enabled "Parametric EQ" at 1000 with gain
            /// 0.0, Q 4.0 and slope 0.0.
            /// </summary>
            public LACFilterData(bool en = true, 
                String tp1 = "Parametric EQ", 
                int frq = 1000, 
                double gn = 0.0, 
                double qq = 4.0, 
                double slp = 0.0)
            {
                Enable = en;
                Type = tp1;
                Freq = frq;
                Gain = gn;
                Q = qq;
                Slope = slp;
            }
            /// <summary>
            /// Enable, Type and Freq must match exactly, while the three doubles only need to be
            /// within 1e-06. For example, a Gain of 3.0 and one of 3.0000005 compare equal.
            /// </summary>
            public static bool operator==(LACFilterData d1, LACFilterData d2)
            {

                return(d1.Enable == d2.Enable && 
                    d1.Type == d2.Type &&
                    d1.Freq == d2.Freq &&
                    Math.Abs(d1.Gain -  d2.Gain) < 1e-06 &&
                    Math.Abs(d1.Q -  d2.Q) < 1e-06 &&
                    Math.Abs(d1.Slope -  d2.Slope) < 1e-06);
            }
            public static bool operator !=(LACFilterData d1, LACFilterData d2)
            {
                return !(d1 == d2);
            }
            public bool Enable;
            public String Type;
            public int Freq;
            public double Gain;
            public double Q;
            public double Slope;

            /// <summary>
            /// Appends one LACFilterData child to parentElement with six attributes. Freq is
            /// written under the name "Frequency", which is the name MakeFromXml reads back.
            /// XAttribute formats bools and doubles as culture-independent text.
            /// </summary>
            public void ToXml(XElement parentElement)
            {
                XElement xelem = new XElement("LACFilterData");
                xelem.SetAttributeValue("Enable", Enable);
                xelem.SetAttributeValue("Type", Type);
                xelem.SetAttributeValue("Frequency", Freq);
                xelem.SetAttributeValue("Gain", Gain);
                xelem.SetAttributeValue("Q", Q);
                xelem.SetAttributeValue("Slope", Slope);

                parentElement.Add(xelem);

            }
            /// <summary>
            /// Expects an element written by ToXml. All six attributes must be present, because
            /// after the asserts each .Value is read without a null check. The text is converted
            /// through the Safe helpers, not through int.Parse or double.Parse.
            /// </summary>
            public static LACFilterData MakeFromXml(XElement element)
            {
                TelnetLog.Assert(element.Name == "LACFilterData");

                XAttribute enableAttr = element.Attribute("Enable");
                TelnetLog.Assert(enableAttr != null);

                XAttribute typeAttr = element.Attribute("Type");
                TelnetLog.Assert(typeAttr != null);

                XAttribute freqAttr = element.Attribute("Frequency");
                TelnetLog.Assert(freqAttr != null);

                XAttribute gainAttr = element.Attribute("Gain");
                TelnetLog.Assert(gainAttr != null);

                XAttribute qAttr = element.Attribute("Q");
                TelnetLog.Assert(qAttr != null);

                XAttribute slopeAttr = element.Attribute("Slope");
                TelnetLog.Assert(slopeAttr != null);

                LACFilterData data = new LACFilterData
                {
                    Enable = Safe.ToBool(enableAttr.Value),
                    Type = typeAttr.Value,
                    Freq = Safe.ToInt(freqAttr.Value),
                    Gain = Safe.ToDouble(gainAttr.Value),
                    Q = Safe.ToDouble(qAttr.Value),
                    Slope = Safe.ToDouble(slopeAttr.Value)
                };

                return data;
            }

            /// <summary>
            /// Returns false for any object that is not a boxed LACFilterData, including null.
            /// Otherwise it compares like operator== but with a 1e-05 tolerance on Gain, Q and
            /// Slope.
            /// </summary>
            public override bool Equals(object obj)
            {
                if(!(obj is LACFilterData))
                {
                    return false;
                }
                LACFilterData d = (LACFilterData)obj;
                return (d.Enable == Enable &&
                    d.Type.Equals(Type) &&
                    d.Freq == Freq &&
                    Math.Abs(d.Gain - Gain) < 1e-05 &&
                    Math.Abs(d.Q - Q) < 1e-05 &&
                    Math.Abs(d.Slope - Slope) < 1e-05);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Holds everything stored for one circuit. FilterList and Gain can only be set in the
        /// constructor, so changing them means putting a new set into the dictionary.
        /// FiltersEnabled, FineDelay and PolarityInverted are changed in place by ReadLACInfo and
        /// PullLAC_Data.
        /// </summary>
        class LACDataSet
        {
            public LACDataSet(List<LACFilterData> filters, double gainSetting, bool enabled, double fineDelay, bool polarityInverted)
            {
                FiltersEnabled = enabled;
                // Keeps the caller's list reference, not a copy, so later edits to that list show
                // up here.
                FilterList = filters;
                Gain = gainSetting;
                FineDelay = fineDelay;
                PolarityInverted = polarityInverted;
            }
            public List<LACFilterData> FilterList { get; private set; }
            public bool FiltersEnabled { get; set; }
            public double Gain { get; private set; }
            public double FineDelay { get; set; }
            public bool PolarityInverted { get; set; }

        }

        /// <summary>
        /// Filter index mapping: list index 0 goes to amplifier filter 0, and every later index i
        /// goes to amplifier filter i + 1, so amplifier filter 1 is never written or read. For
        /// example, list index 4 maps to filter 5. ReservedFilterCount is the number of amplifier
        /// filter slots, 0 through 5, that SetEQParamsToDefaultValues resets.
        /// </summary>
        const int ReservedFilterOffset = 0;
        const int ReservedFilterCount = 6;

        /// <summary>
        /// May be null; the constructor allows it. PushAllLACDataToAmps, UpdateDirty and the
        /// crossover and throw methods use it without a null check.
        /// </summary>
        readonly SpeakerTuningData _tuningData;
        /// <summary>
        /// The crossover that the stored data goes with. It starts as the tuning data's crossover,
        /// or Crossover.Natural when there is no tuning data. ReadLACInfo and SetCrossover replace
        /// it, and WriteLACData saves it.
        /// </summary>
        private Crossover _lacCrossover;

        public LACDataHelper(SpeakerTuningData tuningData)
        {
            _tuningData = tuningData;
            // Crossover.Natural is the starting value only when no tuning data was given.
            _lacCrossover = _tuningData != null ? _tuningData.Crossover : Crossover.Natural;
        }
        /// <summary>
        /// Holds at most one set per circuit id, and every writer replaces whatever set was there
        /// before.
        /// </summary>
        readonly Dictionary<int, LACDataSet> _lacDataDictionary = new Dictionary<int, LACDataSet>();

        public void Dispose()
        {
            // Only empties the dictionary, which has the same effect as ClearFilterData. The
            // coarse delay and crossover are left as they are.
            _lacDataDictionary.Clear();
        }

        /// <summary>
        /// One value for all circuits. ReadLACInfo and PullLAC_Data overwrite it for each circuit
        /// they handle, so the last circuit handled decides it.
        /// </summary>
        public double LACCoarseDelay { get; set; }

        /// <summary>
        /// For a circuit that has a stored set, appends its filter elements and then one
        /// AdditionalLACData element whose attributes ReadLACInfo reads back. CoarseDelay and
        /// LACCrossover are written onto the circuit element even when no set is stored.
        /// </summary>
        public void WriteLACData(int circuitID, XElement circuit)
        {
            if (_lacDataDictionary.ContainsKey(circuitID))
            {
                foreach (LACFilterData filter in _lacDataDictionary[circuitID].FilterList)
                {
                    filter.ToXml(circuit);
                }

                XElement additionalLACData = new XElement("AdditionalLACData");
                additionalLACData.SetAttributeValue("CID", circuitID);
                additionalLACData.SetAttributeValue("Gain", _lacDataDictionary[circuitID].Gain);
                additionalLACData.SetAttributeValue("Delay", _lacDataDictionary[circuitID].FineDelay);
                additionalLACData.SetAttributeValue("FiltersEnabled", _lacDataDictionary[circuitID].FiltersEnabled);
                additionalLACData.SetAttributeValue("PolarityInverted", _lacDataDictionary[circuitID].PolarityInverted);

                circuit.Add(additionalLACData);
            }
            circuit.SetAttributeValue("CoarseDelay", LACCoarseDelay);
            // The enum value is written as its name, which Enum.Parse in ReadLACInfo turns back
            // into the value.
            circuit.SetAttributeValue("LACCrossover", _lacCrossover);
        }

        /// <summary>
        /// Adds to the dictionary without clearing it first, so entries for ids not in the XML
        /// stay. If there is no LACCircuitData child, nothing changes at all.
        /// </summary>
        public void ReadLACInfo(XElement info)
        {
            XElement lacCircuitData = info.Element("LACCircuitData");
            if (lacCircuitData == null)
            {
                return;
            }

            foreach (XElement circuit in lacCircuitData.Elements("CircID"))
            {
                IEnumerable<XElement> filters = circuit.Elements("LACFilterData");
                // Each LACFilterData child element becomes one list entry, in document order. A
                // circuit with no filter elements gets an empty list.
                List<LACFilterData> filterData = filters.Select(LACFilterData.MakeFromXml).ToList();
                // These defaults apply when AdditionalLACData or one of its optional attributes is
                // missing. An id of -1 means no CID attribute was found.
                double gain = 0.0;
                double fineDelay = 0.0;
                int id = -1;
                bool filtersEnabled = true;
                bool polarityIsInverted = false;

                XElement lacData = circuit.Element("AdditionalLACData");
                if (lacData != null)
                {
                    if (lacData.Attribute("CID") != null)
                    {
                        id = int.Parse(lacData.Attribute("CID").Value);
                    }
                    // Unlike the other attributes, Gain is read without a null check, so it must
                    // be present whenever AdditionalLACData is present.
                    gain = double.Parse(lacData.Attribute("Gain").Value, CultureInfo.InvariantCulture);
                    if (lacData.Attribute("FiltersEnabled") != null)
                    {
                        filtersEnabled = bool.Parse(lacData.Attribute("FiltersEnabled").Value);
                    }
                    if (lacData.Attribute("Delay") != null)
                    {
                        fineDelay = double.Parse(lacData.Attribute("Delay").Value, CultureInfo.InvariantCulture);
                    }
                    if (lacData.Attribute("PolarityInverted") != null)
                    {
                        polarityIsInverted = bool.Parse(lacData.Attribute("PolarityInverted").Value);
                    }
                }
                // Filters and settings of a circuit without a CID are dropped, but its CoarseDelay
                // and LACCrossover below still take effect.
                if (id != -1)
                {
                    _lacDataDictionary[id] = new LACDataSet(filterData, gain, filtersEnabled, fineDelay, polarityIsInverted);

                    // New Polarity Data
                    XElement lacData2 = circuit.Element("PolarityLACData");
                    // These overrides run after the set is built, so the precedence is:
                    // AdditionalLACData, then PolarityLACData, then the circuit's own Delay and
                    // PolarityInverted attributes. The last one present wins.
                    if (lacData2 != null && lacData2.Attribute("PolarityInverted") != null)
                    {
                        bool polInv = bool.Parse(lacData2.Attribute("PolarityInverted").Value);
                        _lacDataDictionary[id].PolarityInverted = polInv;
                    }

                    // New Delay Data
                    if (circuit.Attribute("Delay") != null)
                    {
                        double fDelay = double.Parse(circuit.Attribute("Delay").Value, CultureInfo.InvariantCulture);
                        _lacDataDictionary[id].FineDelay = fDelay;
                    }

                    // New Polarity Data
                    if (circuit.Attribute("PolarityInverted") != null)
                    {
                        bool polInv = bool.Parse(circuit.Attribute("PolarityInverted").Value);
                        _lacDataDictionary[id].PolarityInverted = polInv;
                    }

                }
                // Runs for every circuit element. With two circuits carrying CoarseDelay values
                // 2.0 and 5.0, the shared value ends at 5.0.
                if (circuit.Attribute("CoarseDelay") != null)
                {
                    LACCoarseDelay = double.Parse(circuit.Attribute("CoarseDelay").Value, CultureInfo.InvariantCulture);
                }

                // When the attribute is present it is parsed by enum name. When it is absent, the
                // value is reset to the tuning data's crossover. With no tuning data, the previous
                // value stays.
                if (circuit.Attribute("LACCrossover") != null)
                {
                    _lacCrossover = ((Crossover)Enum.Parse(typeof(Crossover), circuit.Attribute("LACCrossover").Value));
                }
                else if (_tuningData != null)
                {
                    _lacCrossover = _tuningData.Crossover;
                }
            }
        }

        /// <summary>
        /// True only if some filter in some circuit has a non-zero gain. For example, a single
        /// circuit whose five filters all have gain 0.0 gives false, whatever its Enable flags or
        /// overall Gain are.
        /// </summary>
        public bool HasLAC_EQData()
        {
            if (_lacDataDictionary == null || _lacDataDictionary.Keys.Count == 0)
            {
                return false;
            }
            return (_lacDataDictionary.Values.SelectMany(value => value.FilterList).Any(filter => filter.Gain != 0.0));
        }

        /// <summary>
        /// Filter cgnc for circuits that have LAC EQ data.
        /// </summary>
        public List<ICircuit> CircuitsWithLacEQData(CircuitableGriddedNodeCollection cgnc)
        {
            // Gets the ids of circuits that have at least one filter with non-zero gain. It then
            // keeps the circuits from cgnc whose Id is among those ids, in cgnc's order.
            List<int> circuitIds = _lacDataDictionary
                .Where(entry => entry.Value.FilterList.Any(filter => filter.Gain != 0.0))
                .Select(entry => entry.Key).ToList();
            List<ICircuit> circuits = cgnc.GetCircuits().Where(c => circuitIds.Contains(c.Id)).ToList();
            return circuits;
        }

        public bool HasDelayOrGainData()
        {
            // Looks only at each circuit's overall Gain and FineDelay. The shared coarse delay and
            // the filter gains do not count.
            return _lacDataDictionary.Values.Any(c => c.Gain != 0 || c.FineDelay != 0);
        }

        /// <summary>
        /// Always stores FiltersEnabled as true, so any earlier false value is lost.
        /// </summary>
        public void AddLACFilterData(ICircuit circuit, 
            List<LACFilterData> filterData,
            double gain,
            bool includeEQ,
            double fineDelay,
            bool polarityInverted)
        {
            if (circuit == null)
                return;

            // When includeEQ is false and the circuit already has a set, the stored filter list
            // and gain are kept and only the delay and polarity are replaced. With no set stored,
            // the passed filterData and gain are used even when includeEQ is false.
            if (!includeEQ && _lacDataDictionary.Count > 0 && _lacDataDictionary.ContainsKey(circuit.Id))
            {
                filterData = _lacDataDictionary[circuit.Id].FilterList;
                gain = _lacDataDictionary[circuit.Id].Gain;
            }

            _lacDataDictionary[circuit.Id] = new LACDataSet(filterData, gain, true, fineDelay, polarityInverted);
        }

        public void ClearFilterData()
        {
            _lacDataDictionary.Clear();
        }

        /// <summary>
        /// Pushes with doReset true to the channel of each associated bandpass, using the data
        /// stored under bandpass.CircuitId. Channels whose id has no set get flat EQ, default fine
        /// delay and, when crossovers match, non-inverted polarity.
        /// </summary>
        public void PushAssociatedLACDataToArray(ICircuit circuit, int deviceIndex)
        {
            if (!circuit.HasAssociatedBandpass)
            {
                return;
            }
            foreach (IBandpass bandpass in circuit.Bandpasses)
            {
                if (bandpass.IsAssociated)
                {
                    IChannelData channelData = bandpass.AssociatedBandpass as IChannelData;
                    if (channelData != null)
                    {
                        PushAllLACDataToAmps(channelData.DeviceKey, bandpass.CircuitId, deviceIndex, channelData.ChannelNumber, true);
                    }
                }
            }
        }

        /// <summary>
        /// The out values are null, 0 and true whenever false is returned. On success the stored
        /// list itself is handed out, so changing it changes the stored data.
        /// </summary>
        public bool GetLACFilterDataFromCircuit(ICircuit circuit, out List<LACFilterData> lacFilterData, out double gain, out bool filtersEnabled)
        {
            if (circuit == null)
            {
                lacFilterData = null;
                gain = 0;
                filtersEnabled = true;
                return false;
            }
            if (!_lacDataDictionary.ContainsKey(circuit.Id))
            {
                lacFilterData = null;
                gain = 0.0;
                filtersEnabled = true;
                return false;
            }
            LACDataSet lacDataSet = _lacDataDictionary[circuit.Id];
            lacFilterData = lacDataSet.FilterList;
            gain = lacDataSet.Gain;
            filtersEnabled = lacDataSet.FiltersEnabled;
            return true;
        }

        public bool GetLACPolarityFromCircuit(ICircuit circuit, out bool polarityInverted)
        {
            // Non-inverted is the reported value whenever there is no circuit or no stored set.
            polarityInverted = false;
            if (circuit == null || !_lacDataDictionary.ContainsKey(circuit.Id))
            {
                return false;
            }
            polarityInverted = _lacDataDictionary[circuit.Id].PolarityInverted;
            return true;
        }

        public double GetLACDelayFromCircuit(ICircuit circuit)
        {
            // Returns 0.0 for a null circuit or an unknown id. The shared coarse delay is not
            // included.
            if (circuit == null || !_lacDataDictionary.ContainsKey(circuit.Id))
                return 0.0;
            return _lacDataDictionary[circuit.Id].FineDelay;
        }

        public double GetLACCoarseDelay()
        {
            return LACCoarseDelay;
        }
        public void InitLACDelay(int boxCount)
        {
                // Only the shared coarse delay is reset; per-circuit fine delays stay.
                LACCoarseDelay = 0.0;
        }

        /// <summary>
        /// Does the reverse of PushAssociatedLACDataToArray: it reads each associated channel into
        /// the dictionary under that bandpass's CircuitId. The foreach casts every element of
        /// circuit.Bandpasses to SpeakerBandpass, so each element must be one.
        /// </summary>
        public void PullAssociatedLACDataFromArray(ICircuit circuit)
        {
            if (circuit == null || !circuit.HasAssociatedBandpass)
            {
                return;
            }
            foreach (SpeakerBandpass bandpass in circuit.Bandpasses)
            {
                if (bandpass.IsAssociated)
                {
                    IChannelData channelData = bandpass.AssociatedBandpass as IChannelData;
                    if (channelData != null)
                    {
                        PullLAC_Data(channelData.DeviceKey, bandpass.CircuitId, channelData.ChannelNumber);
                    }
                }
            }
        }

        public void PushAllLACDataToAmps(IVenueElementKey nodeKey, int circuitID, int boxIndex, int channelNumber, bool doReset = false)
        {
            // The order is polarity (only when the stored crossover matches the tuning data's
            // crossover), then coarse and fine delay, then EQ and output level.
            if (_lacCrossover == _tuningData.Crossover)
            {
                // If the crossovers have changed the polarity is inverted automatically. We don't want to override
                // these settings.
                PushLAC_PolarityData(nodeKey, circuitID, channelNumber, doReset);
            }

            PushLAC_DelayData(nodeKey, circuitID, channelNumber, doReset);
            PushLAC_EQData(nodeKey, circuitID, channelNumber, doReset);
        }

        /// <summary>
        /// If the circuit has no stored set, the amplifier is left as it is, unless doReset is
        /// true, in which case the EQ goes flat. Otherwise each stored filter is written to its
        /// mapped amplifier slot, followed by the overall gain.
        /// </summary>
        void PushLAC_EQData(IVenueElementKey nodeKey, int circuitID, int chNum, bool doReset)
        {
            if (!_lacDataDictionary.Keys.Contains(circuitID))
            {
                if(doReset)
                {
                    SetEQParamsToDefaultValues(nodeKey, chNum);
                }
                return;
            }

            LACDataSet tableData = _lacDataDictionary[circuitID];

            for (int i = 0; i < tableData.FilterList.Count; ++i)
            {
                PMAmplifierSVTableBasic.FilterParams fp;
                // Example of the mapping: a five-entry list writes amplifier filters 0, 2, 3, 4
                // and 5.
                if (i == ReservedFilterOffset)
                {
                    fp = PMAmplifierSVTableBasic.GetFilterParams(nodeKey, chNum, i);
                }
                else
                {
                    fp = PMAmplifierSVTableBasic.GetFilterParams(nodeKey, chNum, i + 1);
                }

                List<StringData> typeData = new List<StringData>(fp.Type.GetList());
                // The stored Type must equal the Label of one entry in the filter-type list,
                // because First throws when nothing matches. The matching entry's UnitString is
                // what gets written.
                StringData sDat = typeData.First(sDat1 => sDat1.Label.Equals(tableData.FilterList[i].Type));
                fp.Type.SetUnitString(eSvUnits.Filter, sDat.UnitString);

                fp.Enable.SetValue(this, tableData.FilterList[i].Enable);
                fp.Frequency.SetValue(this, tableData.FilterList[i].Freq);
                fp.Q.SetValue(this, tableData.FilterList[i].Q);
                fp.Slope.SetValue(this, tableData.FilterList[i].Slope);
                fp.Gain.SetValue(this, tableData.FilterList[i].Gain);
            }

	        // Gain
	        StateVariable level = PMAmplifierSVTableBasic.GetMonitorParameter(nodeKey, chNum, PMMonitorParameterType.OutputLevel);
            // The stored gain is a unit value, so it is converted to the state variable's raw
            // value before being set.
            level.SetValue(this, level.UnitValueToValue(tableData.Gain));
        }

        /// <summary>
        /// Set EQ to flat
        /// </summary>
        private void SetEQParamsToDefaultValues(IVenueElementKey nodeKey, int chNum)
        {
            // If the node cannot be found, nothing is changed. Otherwise amplifier slots 0 through
            // 5 are reset directly, including slot 1, which push and pull skip. Slots with no
            // parameters are skipped.
            Node node = NodeCollectionManager.Instance.GetNodeByKey(nodeKey) as Node;
            if (node == null)
            {
                return;
            }
            for (int i = 0; i < ReservedFilterCount; i++)
            {
                int index = i;
                PMAmplifierSVTableBasic.FilterParams fp = PMAmplifierSVTableBasic.GetFilterParams(node, chNum, index);
                if (fp == null)
                {
                    continue;
                }
                SetSVToDefaultValue(this, fp.Enable);
                SetSVToDefaultValue(this, fp.Frequency);
                SetSVToDefaultValue(this, fp.Q);
                SetSVToDefaultValue(this, fp.Slope);
                SetSVToDefaultValue(this, fp.Gain);
                SetSVToDefaultValue(this, fp.Type);
            }
            StateVariable level = PMAmplifierSVTableBasic.GetMonitorParameter(node, chNum, PMMonitorParameterType.OutputLevel);
            TelnetLog.Assert(level != null);
            // The output level is set through its unit string "0", not through its DefaultValue
            // like the filter fields.
            level.SetUnitString(eSvUnits.UnitNumber, "0");

        }

        /// <summary>
        /// The shared coarse delay is pushed to every channel, whether or not the circuit has a
        /// stored set. The fine delay is skipped when the channel has no fine-delay state variable,
        /// and without a stored set it is only changed when doReset is true.
        /// </summary>
        void PushLAC_DelayData(IVenueElementKey nodeKey, int circuitID, int channelNumber, bool doReset)
        {
            StateVariable coarseDelay = PMAmplifierSVTableBasic.GetMonitorParameter(nodeKey, channelNumber, PMMonitorParameterType.CoarseInputDelay);
            if (coarseDelay != null)
                coarseDelay.SetValue(this, coarseDelay.UnitValueToValue(LACCoarseDelay));
            StateVariable fineDelay = PMAmplifierSVTableBasic.GetMonitorParameter(nodeKey, channelNumber, PMMonitorParameterType.FineInputDelay);
            if (fineDelay == null) return;
            if (!_lacDataDictionary.Keys.Contains(circuitID))
            {
                if (doReset)
                {
                    SetSVToDefaultValue(this, fineDelay);
                }
                return;
            }

            fineDelay.SetValue(this, fineDelay.UnitValueToValue(_lacDataDictionary[circuitID].FineDelay));
        }

        void PushLAC_PolarityData(IVenueElementKey nodeKey, int circuitID, int channelNumber, bool doReset)
        {
            // Without a stored set, polarity is only touched when doReset is true, and then it is
            // set to non-inverted.
            if (!_lacDataDictionary.Keys.Contains(circuitID))
            {
                if (doReset)
                {
                    SetPolaritySV(nodeKey, channelNumber, false);
                }
                return;
            }

            SetPolaritySV(nodeKey, channelNumber, _lacDataDictionary[circuitID].PolarityInverted);
        }
        /// <summary>
        /// Warning: beware of async operations. the caller should be sure to listen for StateVariableChanged events 
        /// if it needs to have one happen after the push to complete.
        /// </summary>
        public static void SetSVToDefaultValue(object sender, StateVariable sv)
        {
            sv.SetValue(sender, sv.DefaultValue);
        }

        /// <summary>
        /// Will return null if the node doesn't support polarity.
        /// </summary>
        public static StateVariable GetPolaritySV(IVenueElementKey nodeKey, int channelNumber)
        {
            // Both as-casts give null instead of throwing, so a missing node and a node without
            // signal generation both end in a null result.
            Node node = NodeCollectionManager.Instance.GetNodeByKey(nodeKey) as Node;
            IDoSignalGeneration signalGenerationNode = node as IDoSignalGeneration;
            if(signalGenerationNode != null)
            {
                return signalGenerationNode.GetPolarity(channelNumber);
            }
            return null;
        }

        /// <summary>
        /// This method will do the setting.
        /// </summary>
        public static void SetPolaritySV(IVenueElementKey nodeKey, int channelNumber, bool polarityInverted)
        {
            // Polarity is held as byte 1 for inverted and 0 for normal. Unboxing Value with (byte)
            // requires it to hold a boxed byte. The value is only written when it differs, with a
            // null sender.
            byte invVal = (byte)(polarityInverted ? 1 : 0);
            StateVariable polarity = GetPolaritySV(nodeKey, channelNumber);
            if (polarity != null)
            {
                if ((byte)polarity.Value != invVal)
                {
                    polarity.SetValue(null, invVal);
                }
            }
        }

        void PullLAC_Data(IVenueElementKey nodeKey, int circuitID, int chNum)
        {
            // If the node is missing, the dictionary is left unchanged.
            Node node = NodeCollectionManager.Instance.GetNodeByKey(nodeKey) as Node;
            if(node == null)
            {
                return;
            }

            // FilterParamsCount would indicate how many speaker EQ filters there are (because they don't get a coordinate
            // system offset)
            int filterParamsCount = PMAmplifierSVTableBasic.GetFilterParamsCount(node, chNum);

            // Ends up holding exactly five filters, or none when the channel reports zero filter
            // parameters. Gain, delays and polarity are still recorded in the second case.
            List<LACFilterData> filterData = new List<LACFilterData>(5);

            if (filterParamsCount != 0)
            {
                for (int i = 0; i < 5; ++i)
                {
                    PMAmplifierSVTableBasic.FilterParams fp = null;
                    // Same mapping as PushLAC_EQData: slot 0, then slots 2 through 5.
                    if (i == ReservedFilterOffset)
                    {
                        fp = PMAmplifierSVTableBasic.GetFilterParams(node, chNum, i);
                    }
                    else
                    {
                        fp = PMAmplifierSVTableBasic.GetFilterParams(node, chNum, i + 1);
                    }
                    // Zero-initialised, so Slope stays 0.0 when the channel has no slope
                    // parameter.
                    LACFilterData data = new LACFilterData();
                    string typeString = fp.Type.GetUnitString(eSvUnits.Filter, "", false);
                    List<StringData> typeData = new List<StringData>(fp.Type.GetList());
                    // Found by the UnitString the amplifier reports and stored by Label, the
                    // reverse of the lookup in PushLAC_EQData. First throws if no entry matches.
                    StringData sDat = typeData.First(sDat1 => sDat1.UnitString.Equals(typeString));
                    data.Type = sDat.Label;
                    data.Enable = (byte)fp.Enable.Value == 1;
                    // Value is unboxed as float, so it must hold a boxed float, and the fraction
                    // is truncated. For example, 1000.7 becomes 1000.
                    data.Freq = (Int32)(float)fp.Frequency.Value;
                    data.Gain = (float)fp.Gain.Value;
                    data.Q = (float)fp.Q.Value;
                    if (fp.Slope != null)
                    {
                        data.Slope = (float)fp.Slope.Value;
                    }

                    filterData.Add(data);
                }
            }
            StateVariable level = PMAmplifierSVTableBasic.GetMonitorParameter(node, chNum, PMMonitorParameterType.OutputLevel);
            // Unlike the delay lookups, there is no null check on level, so the channel must
            // expose an output level.
            double gain = level.ValueToUnitValue(level.Value);

            StateVariable coarseDelay = PMAmplifierSVTableBasic.GetMonitorParameter(node, chNum, PMMonitorParameterType.CoarseInputDelay);
            if (coarseDelay != null)
            {
                // Overwrites the shared coarse delay with this channel's value.
                LACCoarseDelay = coarseDelay.ValueToUnitValue(coarseDelay.Value);
            }

            // The same variable is reused for the fine delay, which is 0 when the channel has
            // none.
            coarseDelay = PMAmplifierSVTableBasic.GetMonitorParameter(node, chNum, PMMonitorParameterType.FineInputDelay);
            double fineDelay = (coarseDelay != null ? 
                coarseDelay.ValueToUnitValue(coarseDelay.Value) 
                : 0);

            StateVariable polarity = GetPolaritySV(nodeKey, chNum);
            // Counts as inverted only when the polarity state variable exists and holds byte 1.
            bool polarityIsInverted = (polarity != null && (byte)polarity.Value == 1);

            LACDataSet dataSet = new LACDataSet(filterData, gain, true, fineDelay, polarityIsInverted);
            // Replacing an existing set keeps its FiltersEnabled flag. A new entry starts with
            // true.
            if(_lacDataDictionary.ContainsKey(circuitID))
            {
                dataSet.FiltersEnabled = _lacDataDictionary[circuitID].FiltersEnabled;
                _lacDataDictionary[circuitID] = dataSet;
            }
            else
            {
                _lacDataDictionary.Add(circuitID, dataSet);
            }
        }

        public void UpdateDirty()
        {
            // Marks the tuning data as SettingChanged.
            _tuningData.Dirty = TuningDataStatus.SettingChanged;
        }

        public void SetCrossover(Crossover pxover)
        {
            // A crossover that is not among the tuning data's choices is ignored completely. For a
            // valid one, the tuning data is updated only if it differs, and _lacCrossover is set
            // in both cases.
            if (_tuningData.CrossoverChoices.Contains(pxover))
            {
                if (_tuningData.Crossover != pxover)
                    _tuningData.SetCrossover(pxover);
                _lacCrossover = pxover;
            }
        }

        public void SetThrow(Throw newThrow)
        {
            // Forwards to the tuning data only when the throw actually changes.
            if (_tuningData.Throw != newThrow)
                _tuningData.SetThrow(newThrow);
        }

        public void GetCrossover(out Crossover[] validModes, out Crossover curMode)
        {
            // Both outputs come from the tuning data, not from _lacCrossover, so they can differ
            // from the crossover the stored LAC data was recorded with.
            validModes = _tuningData.CrossoverChoices.ToArray();
            curMode = _tuningData.Crossover;
        }
        public Crossover GetCrossover() { return _tuningData.Crossover; }
        public Throw GetThrow() { return _tuningData.Throw; }

        /// <summary>
        /// Removes the circuit's set and zeroes the shared coarse delay, then pushes with doReset
        /// true to every bandpass channel that is an IChannelData, whether or not it is associated.
        /// Channels whose bandpass CircuitId is the removed id go flat. Other ids still get their
        /// stored data, but with coarse delay 0.
        /// </summary>
        internal void ResetLACData(ICircuit circuit, int boxIndex)
        {
            if (circuit == null)
                return;

            if(_lacDataDictionary != null && _lacDataDictionary.ContainsKey(circuit.Id))
            {
                _lacDataDictionary.Remove(circuit.Id);
            }

            LACCoarseDelay = 0.0;

            foreach (IBandpass bandpass in circuit.Bandpasses)
            {
                IChannelData channelData = bandpass.AssociatedBandpass as IChannelData;
                if (channelData != null)
                {
                    PushAllLACDataToAmps(channelData.DeviceKey, bandpass.CircuitId, boxIndex, channelData.ChannelNumber, true);
                }
            }
        }
    }
}
