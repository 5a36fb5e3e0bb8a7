/*
 * Turns each speaker circuit's tuning choices into a lookup in a preset database and writes the
 * matching preset's state-variable values to amplifier nodes. SendPresetsToContainers drives a
 * whole pass. For every circuit it calls FindBlurPresetCircuit or FindDPDAPresetCircuit, which
 * append lookup keys to two lists held by the instance. SendPresets then walks those lists, finds
 * rows and pushes values through SendDownSVs. A preset that cannot be found does not throw; it
 * becomes one line in a shared error buffer that is shown in a dialog. Afterwards, amps whose
 * presets carry TuningDataStatus.And get meter, filter and frequency state reset, and the lists
 * are cleared.
 */
namespace PMComponents
{
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using PMComponents.Interfaces;
    using Storage.Database;
    using Storage.Models;
    using Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// The instance keeps state between calls: the two preset lists and the error buffer fill up as
    /// methods run. The Find* methods must run before SendPresets, and CleanupPresetsLists must run
    /// before collecting for a new set of circuits.
    /// </summary>
    public class SendPresetsUtility
    {
        /// <summary>
        /// One state variable to write. Its address fields come from an SVAddresses row, and its
        /// value string comes from whichever per-family value table holds the preset.
        /// </summary>
        private class SVInfo
        {
            public int ObjAddr { get; set; }
            public int SVID { get; set; }
            public int DataType { get; set; }
            /// <summary>
            /// Null when the database column is null. SendDownSVs reads null as "reset to default"
            /// for scalar types and as "write nothing" for binary and broadcast types.
            /// </summary>
            public string Value { get; private set; }
            public ProcessingType ProcessType { get; private set; }

            /// <summary>
            /// Every public constructor chains here through this(aa). The object address, SV id,
            /// data type and processing type therefore always come from the address row, and only
            /// Value differs by table.
            /// </summary>
            private SVInfo(PresetsDatabaseDataSet.SVAddressesRow aa)
            {
                ObjAddr = aa.ObjAddr;
                SVID = aa.SVID;
                DataType = aa.DataType;
                ProcessType = (ProcessingType)aa.ProcessType;
            }

            public SVInfo(PresetsDatabaseDataSet.SVValues_ITech8KRow vv, PresetsDatabaseDataSet.SVAddressesRow aa)
                : this(aa)
            {
                Value = vv.IsNull("Value") ? null : vv.Value;
            }

            public SVInfo(PresetsDatabaseDataSet.SVValues_DPDARow vv, PresetsDatabaseDataSet.SVAddressesRow aa)
                : this(aa)
            {
                Value = vv.IsNull("Value") ? null : vv.Value;
            }

            public SVInfo(PresetsDatabaseDataSet.SVValues_VTXRow vv, PresetsDatabaseDataSet.SVAddressesRow aa)
                : this(aa)
            {
                Value = vv.IsNull("Value") ? null : vv.Value;
            }

            public SVInfo(PresetsDatabaseDataSet.SVValues_VertecRow vv, PresetsDatabaseDataSet.SVAddressesRow aa)
                : this(aa)
            {
                Value = vv.IsNull("Value") ? null : vv.Value;
            }

            public SVInfo(PresetsDatabaseDataSet.SVValues_STXRow vv, PresetsDatabaseDataSet.SVAddressesRow aa)
                : this(aa)
            {
                Value = vv.IsNull("Value") ? null : vv.Value;
            }

            public SVInfo(PresetsDatabaseDataSet.SVValues_VRXRow vv, PresetsDatabaseDataSet.SVAddressesRow aa)
                : this(aa)
            {
                Value = vv.IsNull("Value") ? null : vv.Value;
            }

            public SVInfo(PresetsDatabaseDataSet.SVValues_VTX_FRow vv, PresetsDatabaseDataSet.SVAddressesRow aa)
                : this(aa)
            {
                Value = vv.IsNull("Value") ? null : vv.Value;
            }
        }

        /// <summary>
        /// Lookup keys for one drive-pack circuit. FindDPDAPresetCircuit builds them and
        /// SendDrivePackPreset consumes them. There is one instance per circuit, even when two
        /// circuits share an amp node.
        /// </summary>
        private class DrivePackPreset
        {
            private readonly Node _node;

            public DrivePackPreset(Node node)
            {
                _node = node;
            }

            public Node Node
            {
                get { return _node; }
            }

            public IPresetParser PresetParserNode
            {
                // Null when the node does not implement IPresetParser. The drive-pack send path
                // does not read it.
                get { return _node as IPresetParser; }
            }

            public SpeakerModel Speaker { get; set; }
            public SpeakerModel Sub { get; set; }
            public Throw Throw { get; set; }
            public Crossover Crossover { get; set; }
            public ParserCardioid Cardioid { get; set; }
            public ParserBandpass Bandpass { get; set; }
            public int Version { get; set; }
            public bool IsDownfill { get; set; }
            public Downfill Downfill { get; set; }
            /// <summary>
            /// The circuit's bandpass list. After a successful lookup, every PoweredSpeakerBandpass
            /// in it is tagged with the preset name.
            /// </summary>
            public List<IBandpass> Bandpasses { get; set; }
            /// <summary>
            /// Copied from the tuning. SaveDrivePack limits which values SendDownSVs writes, and
            /// And marks the amp node for CleanupAmpStateVariables.
            /// </summary>
            public TuningDataStatus SendFlag { get; set; }
        }

        /// <summary>
        /// Lookup keys for one amp channel in the blur path. FindBlurPresetCircuit adds one per
        /// rack bandpass. SendBlurPresets may still adjust the crossover, cardioid and sub before
        /// the database query.
        /// </summary>
        private class BlurPresetParams
        {
            public ParserAmpType AmpType { get; set; }
            public SpeakerModel SpeakerType { get; set; }
            public SpeakerModel SubType { get; set; }
            public Throw Throw { get; set; }
            public Crossover Crossover { get; set; }
            public ParserCardioid Cardioid { get; set; }
            public ParserBandpass BandpassType { get; set; }
            public int Channel { get; set; }
            /// <summary>
            /// Receives the PresetInfo after the lookup, including the NotFound name when no row
            /// matches.
            /// </summary>
            public IBandpass Bandpass { get; set; }
            public TuningDataStatus SendFlag { get; set; }
        }

        /// <summary>
        /// Groups the parameters of every channel on a single amp node. FindBlurPresetCircuit
        /// reuses an existing group when the node reference matches, so the pre- and post-send
        /// hooks in SendPresets run once per amp rather than once per channel.
        /// </summary>
        private class AmpBlurPresets
        {
            private readonly Node _node;
            private List<BlurPresetParams> _params = new List<BlurPresetParams>();

            public AmpBlurPresets(Node node)
            {
                _node = node;
            }

            public Node Node
            {
                get { return _node; }
            }

            public IPresetParser PresetParserNode
            {
                // SendPresets calls the pre- and post-send hooks through this property without a
                // null check, so each grouped node is expected to implement IPresetParser.
                get { return _node as IPresetParser; }
            }

            public List<BlurPresetParams> Params
            {
                get { return _params; }
            }
        }

        /// <summary>
        /// Returned by LookupBlurPreset in place of a preset name when no row matches, and then
        /// stored in the bandpass PresetInfo.
        /// </summary>
        private const string NotFound = "NOT FOUND";
        /// <summary>
        /// Written to the LACP1 frequency SV of every channel by CleanupAmpStateVariables.
        /// </summary>
        private const float DEFAULT_LACP_FREQUENCY = 500f;
        /// <summary>
        /// Written to the HF throw DC frequency SV of every channel by CleanupAmpStateVariables.
        /// </summary>
        private const float DEFAULT_HFTDC_FREQUENCY = 6300f;

        private readonly List<DrivePackPreset> _drivePackPresets = new List<DrivePackPreset>();
        private readonly List<AmpBlurPresets> _blurPresets = new List<AmpBlurPresets>();
        /// <summary>
        /// Holds one line for each preset lookup that found no row. SendPresets appends to it but
        /// never clears it; only SendPresetsToContainers and the ErrorString setter reset it.
        /// </summary>
        private readonly StringBuilder _errorString = new StringBuilder();

        public SendPresetsUtility()
        {
        }

        /// <summary>
        /// Runs a full pass over the given containers. The foreach casts each container to
        /// ICircuitableContainerViewModel and each circuit to SpeakerCircuit, so an item of another
        /// type throws InvalidCastException. Presets for all containers are collected before
        /// anything is sent. The sequence is send, then amp cleanup, then LAC push, and the cleanup
        /// writes replace some values the presets just set.
        /// </summary>
        public void SendPresetsToContainers(List<ISpeakerCollectionBaseViewModel> containers)
        {
            foreach (ICircuitableContainerViewModel container in containers)
            {
                foreach (ICircuit unknownCircuit in container.CircuitGridModel.GetCircuits())
                {
                    SpeakerCircuit circuit = (SpeakerCircuit) unknownCircuit;
                    // NeedsBlur is read per container, so every circuit in one container goes
                    // through the same finder.
                    if (container.CircuitGridModel.TuningData.NeedsBlur)
                    {
                        FindBlurPresetCircuit(container.CircuitGridModel, circuit);
                    }
                    else
                    {
                        FindDPDAPresetCircuit(container.CircuitGridModel, circuit);
                    }
                }
            }

            // Cleared here, not in SendPresets. Any text left from earlier test runs is dropped
            // before this send.
            _errorString.Clear();
            SendPresets(false);

            CleanupAmpStateVariables();

            foreach (ICircuitableContainerViewModel container in containers)
            {
                // Containers whose tuning SendFlag is Undefined skip the LAC push.
                if (container.CircuitGridModel.TuningData.SendFlag != TuningDataStatus.Undefined)
                {
                    container.CircuitGridModel.PushAllLACDataToAmps();
                }
            }

            // Each line is one preset that was not found, so the dialog lists every miss from this
            // pass at once.
            if (_errorString.Length > 0)
            {
                var notFoundDialog = new PresetNotFoundDialog();
                notFoundDialog.SetErrorStrings(_errorString.ToString());
                notFoundDialog.ShowDialog();
            }

            // look for a VTX V25 using the unsupported VT4880
            bool warnAboutV25Use = false;

            // Scans the blur parameters still held from this pass; the lists are cleared only at
            // the end. The flag is set when any V25 variant speaker is paired with the VT4880 sub
            // type. The break leaves only the inner loop, but by then the flag is already true.
            foreach (AmpBlurPresets preset in _blurPresets)
            {
                foreach (BlurPresetParams preferences in preset.Params)
                {
                    if (preferences.SpeakerType == SpeakerModels.VTX_V25 ||
                    preferences.SpeakerType == SpeakerModels.VTX_V25_CS ||
                    preferences.SpeakerType == SpeakerModels.VTX_V25_II ||
                    preferences.SpeakerType == SpeakerModels.VTX_V25_II_CS)
                    {
                        if (preferences.SubType == SpeakerModels.VT4880)
                        {
                            warnAboutV25Use = true;
                            break;
                        }
                    }
                }
            }

            if (warnAboutV25Use)
            {
                WPFMessageBox.Show("Speaker tuning not recommended", "Using VerTec VT4880 with VTX V25 is not supported by DRADETIA.", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
            }

            // Empties both lists so the next call starts fresh. CleanupAmpStateVariables and the
            // V25 scan above both needed the lists before this point.
            CleanupPresetsLists();
        }

        /// <summary>
        /// Sends every collected preset: drive-pack presets first, then blur presets amp by amp.
        /// For each amp the node's pre-send hook runs before its channels and the post-send hook
        /// after them. With isTest true, the database lookups, error lines and PresetInfo tagging
        /// still happen, and the blur hooks still run. No state-variable values are written.
        /// </summary>
        public void SendPresets(bool isTest)
        {
            foreach (DrivePackPreset preset in _drivePackPresets)
            {
                SendDrivePackPreset(preset, isTest);
            }

            foreach (AmpBlurPresets preset in _blurPresets)
            {
                preset.PresetParserNode.PMPresets_PreSendPreset();

                foreach (BlurPresetParams pparams in preset.Params)
                {
                    SendBlurPresets(preset, pparams, isTest);
                }

                preset.PresetParserNode.PMPresets_PostSendPreset();
            }
        }

        /// <summary>
        /// Resets state on every amp node that has at least one preset with SendFlag
        /// TuningDataStatus.And. Each node is reset once, even when several presets point to it.
        /// This method runs after SendPresets, so its writes replace whatever the presets put into
        /// the same SVs.
        /// </summary>
        private void CleanupAmpStateVariables()
        {
            List<Node> affectedNodes = new List<Node>();
            foreach (DrivePackPreset preset in _drivePackPresets)
            {
                if (preset.SendFlag == TuningDataStatus.And && !affectedNodes.Contains(preset.Node))
                {
                    affectedNodes.Add(preset.Node);
                }
            }

            // A blur group adds its node when any of its channels carries the And flag.
            _blurPresets.ForEach(pp => pp.Params.ForEach(
                ppp => { if (ppp.SendFlag == TuningDataStatus.And && !affectedNodes.Contains(pp.Node)) { affectedNodes.Add(pp.Node); } }));

            foreach (Node node in affectedNodes)
            {
                // Only nodes whose ClassID is 140 have their channel-1 current and heat limiter
                // status set to OFF.
                if (node.ClassID == 140)
                {
                    StateVariable clst = PMAmplifierSVTableBasic.GetMonitorParameter(node, 1, PMMonitorParameterType.CurrentLimiterStatus);
                    clst.SetValue(null, (ushort)InitAmpValues.OFF);
                    StateVariable hlst = PMAmplifierSVTableBasic.GetMonitorParameter(node, 1, PMMonitorParameterType.HeatLimiterStatus);
                    hlst.SetValue(null, (ushort)InitAmpValues.OFF);
                }

                // VOLTAGE, POWER, CURRENT, etc.
                int channels = PMAmplifierSVTableBasic.LookupChanelCount(node.ClassID);
                // Monitor parameters use 1-based channel numbers, so a two-channel amp writes
                // channels 1 and 2. A null parameter from the lookup is skipped.
                for (int i = 1; i <= channels; i++)
                {
                    StateVariable mv = PMAmplifierSVTableBasic.GetMonitorParameter(node, i, PMMonitorParameterType.MeterVoltage);
                    if (mv != null)
                    {
                        mv.SetValue(null, 0);
                    }

                    StateVariable mc = PMAmplifierSVTableBasic.GetMonitorParameter(node, i, PMMonitorParameterType.MeterCurrent);
                    if (mc != null)
                    {
                        mc.SetValue(null, 0);
                    }

                    StateVariable pwr = PMAmplifierSVTableBasic.GetMonitorParameter(node, i, PMMonitorParameterType.Power);
                    if (pwr != null)
                    {
                        pwr.SetValue(null, 0);
                    }
                }

                // filter bypass for I-Tech
                StateVariable[,] fp = PMAmplifierSVTableBasic.GetFilterTypeParams(node);
                // The filter, LACP1 and HF throw DC tables are indexed from 0, unlike the monitor
                // lookups above. The asserts only log; the null checks let the rest of the reset
                // continue when a table is missing.
                TelnetLog.Assert(fp != null);
                if (fp != null)
                {
                    for (int i = 0; i < channels; i++)
                    {
                        // Three of the five filter columns are addressed through FilterSlope
                        // members, and columns 1 and 3 by number. Only the lpf column gets a
                        // nonzero value, Butterworth.
                        fp[i, (int) FilterSlope.lpf].SetValue(this, (byte) FilterType.Butterworth);
                        fp[i, 1].SetValue(this, (byte) 0);
                        fp[i, (int) FilterSlope.hpf].SetValue(this, (byte) 0);
                        fp[i, 3].SetValue(this, (byte) 0);
                        fp[i, (int) FilterSlope.frequency].SetValue(this, (byte) 0x00);
                    }
                }

                StateVariable[] lacp1Params = PMAmplifierSVTableBasic.GetLACP1FreqParams(node);
                TelnetLog.Assert(lacp1Params != null);
                if (lacp1Params != null)
                {
                    for (int i = 0; i < channels; i++)
                    {
                        lacp1Params[i].SetValue(this, DEFAULT_LACP_FREQUENCY);
                    }
                }

                StateVariable[] hft_dc = PMAmplifierSVTableBasic.GetHFThrowDCFreqParams(node);
                TelnetLog.Assert(hft_dc != null);
                if (hft_dc != null)
                {
                    for (int i = 0; i < channels; i++)
                    {
                        hft_dc[i].SetValue(this, DEFAULT_HFTDC_FREQUENCY);
                    }
                }
            }
        }

        /// <summary>
        /// Must be called before a new collection when SendPresetsToContainers is not used, because
        /// the Find* methods only append.
        /// </summary>
        public void CleanupPresetsLists()
        {
            _drivePackPresets.Clear();
            _blurPresets.Clear();
        }

        /// <summary>
        /// Builds one DrivePackPreset for a powered-speaker circuit from the container's tuning. A
        /// sub circuit is looked up as the tuning top box paired with this sub, using
        /// flat-crossover keys. Any other circuit uses itself as the speaker and the tuning sub as
        /// the sub. Only the first bandpass is examined. If its associated bandpass is not
        /// IChannelData, nothing is added and no error is recorded.
        /// </summary>
        public void FindDPDAPresetCircuit(ISendSpeakerTuning viewModel, ISpeakerCircuit circuit)
        {
            SpeakerTuningData tuning = viewModel.TuningData;

            SpeakerModel circuitSpeaker = circuit.SpeakerModel;
            SpeakerModel drivepackSpeaker;
            SpeakerModel drivepackSub;

            Crossover crossover = tuning.Crossover;
            bool useFlatCrossover = false;
            bool downfill = false;

            if (circuitSpeaker.IsSub)
            {
                useFlatCrossover = true;
                drivepackSpeaker = tuning.TopBox;
                drivepackSub = circuitSpeaker;
            }
            else
            {
                drivepackSpeaker = circuitSpeaker;
                drivepackSub = tuning.Sub;
            }

            // Downfill is decided from the speaker and the tuning top box. It is set for an F or
            // CS series speaker or a VT4886 under a VTX_A or VTX_F top box, and for a VTX_V20
            // under a V25_CS or V25_II top box. The three checks only ever set the flag, so their
            // order does not matter.
            if (drivepackSpeaker.Model == Model.F_SERIES || drivepackSpeaker.Model == Model.CS_SERIES)
            {
                if (tuning.TopBox.Model == Model.VTX_A || tuning.TopBox.Model == Model.VTX_F)
                {
                    downfill = true;
                }
            }

            if (drivepackSpeaker == SpeakerModels.VT4886)
            {
                if (tuning.TopBox.Model == Model.VTX_A || tuning.TopBox.Model == Model.VTX_F)
                {
                    downfill = true;
                }
            }

            if (drivepackSpeaker.Model == Model.VTX_V20)
            {
                if (tuning.TopBox.Model == Model.VTX_V25_CS || tuning.TopBox.Model == Model.VTX_V25_II)
                {
                    downfill = true;
                }
            }

            // Indexing [0] throws when the circuit has no bandpasses.
            IChannelData cd = circuit.Bandpasses[0].AssociatedBandpass as IChannelData;
            if (cd != null)
            {
                TelnetLog.Assert(circuitSpeaker.IsDPDA || circuitSpeaker.IsSRXSeries);

                Node ampNode = NodeCollectionManager.Instance.GetNodeByKey(cd.DeviceKey) as Node;

                // Defaults: a sub circuit gets Throw.Unspecified and SpeakerBiamp, any other
                // circuit gets the tuning throw and MidLow. The version branch below can still
                // override the throw and cardioid.
                Throw throwConfig = useFlatCrossover ? Throw.Unspecified : tuning.Throw;
                ParserBandpass bandpass = useFlatCrossover ? ParserBandpass.SpeakerBiamp : ParserBandpass.MidLow;
                ParserCardioid cardioid = ParserCardioid.NotSpecified;

                // Version 50 keeps throw and cardioid as lookup keys; any other version always
                // sends Throw.Unspecified and no cardioid. Example: a non-sub downfill circuit on
                // version 50 gets crossover None_Downfill with the top box as its sub. On another
                // version with Downfill.Yes3246, it gets None_Downfill_3246 and
                // SpeakerModels.Empty as its sub.
                if (((IPMMiscPrefs)TeltaNexApplication.PMPreferences).DPDAVersion == 50)
                {
                    if (downfill)
                    {
                        crossover = Crossover.None_Downfill;
                        drivepackSub = tuning.TopBox;
                        throwConfig = Throw.Unspecified;
                    }

                    if (useFlatCrossover)
                    {
                        // A rear-firing sub circuit gets Presets_CardioidRear and a forward one
                        // gets Presets_1_CardInsFwd. The exception is crossover
                        // CsCrossover_VT4886CS_80_56, which clears the cardioid key.
                        cardioid = viewModel.IsCircuitRearFiring(circuit.Id) ? ParserCardioid.Presets_CardioidRear : ParserCardioid.Presets_1_CardInsFwd;
                        if (crossover == Crossover.CsCrossover_VT4886CS_80_56)
                        {
                            cardioid = ParserCardioid.NotSpecified;
                        }
                    }
                }
                else
                {
                    throwConfig = Throw.Unspecified;
                    cardioid = ParserCardioid.NotSpecified;

                    if (downfill)
                    {
                        crossover = DownfillToCrossover(tuning.Downfill);
                        drivepackSub = SpeakerModels.Empty;
                    }
                }

                // Version is read again from preferences here, so it matches the branch taken
                // above.
                DrivePackPreset preset = new DrivePackPreset(ampNode)
                {
                    Speaker = drivepackSpeaker,
                    Sub = drivepackSub,
                    Throw = throwConfig,
                    Crossover = crossover,
                    Cardioid = cardioid,
                    Bandpass = bandpass,
                    Version = ((IPMMiscPrefs)TeltaNexApplication.PMPreferences).DPDAVersion,
                    IsDownfill = downfill,
                    Downfill = tuning.Downfill,
                    Bandpasses = circuit.Bandpasses,
                    SendFlag = tuning.SendFlag
                };

                _drivePackPresets.Add(preset);
            }
        }

        /// <summary>
        /// Finds the amp's position in the rack by sorting the rack's nodes by LocationHint.Y. It
        /// returns the template's AmplifierModels entry at that position when the template's
        /// product name there equals the node's. Example: nodes at Y 10, 40 and 20 sort to 10, 20,
        /// 40, so the node at Y 40 has index 2 and ProductNames[2] must match. No template, a
        /// position past ProductNames, or a name mismatch each return an empty string.
        /// </summary>
        private string FindAmpModel(Node ampNode, PMRackModel rack)
        {
            List<IVenueElementKey> rackKeys = rack.AllNodes.OrderBy(node => node.LocationHint.Y).Select(node => node.Key).ToList();
            int index = rackKeys.IndexOf(ampNode.Key);
            if (rack.Template == null)
            {
                return string.Empty;
            }

            if (index >= rack.Template.ProductNames.Count)
            {
                return string.Empty;
            }

            if (rack.Template.ProductNames[index] == ampNode.ProductName)
            {
                return rack.Template.AmplifierModels[index];
            }

            return string.Empty;
        }

        /// <summary>
        /// Only two exact product-name strings are recognized. Any other name logs an assert and
        /// falls back to Presets_Amp_I_TECH, so the lookup still goes ahead with that amp type.
        /// </summary>
        private ParserAmpType LookupAmpType(string amp, string model)
        {
            if (amp == "I-Tech HD Series")
            {
                return ParserAmpType.Presets_Amp_I_TECH;
            }
            else if (amp == "I-Tech 4x3500 HD")
            {
                return ParserAmpType.Presets_Amp_I_TECH_4x3500;
            }

            TelnetLog.Assert(false, "No valid amp type.");
            return ParserAmpType.Presets_Amp_I_TECH;
        }

        /// <summary>
        /// Collapses rack bandpass channel types into parser bandpass keys. The three biamp channel
        /// types share Biamp, and the dual and Biamp7 sub types share SpeakerBiamp. An unlisted
        /// type asserts and yields Flat.
        /// </summary>
        private ParserBandpass LookupBandpass(BandpassChannelTypes bandpassType)
        {
            ParserBandpass bandpass = ParserBandpass.Flat;
            switch (bandpassType)
            {
                case BandpassChannelTypes.Flat:
                    bandpass = ParserBandpass.Flat;
                    break;
                case BandpassChannelTypes.Full:
                    bandpass = ParserBandpass.Full;
                    break;
                case BandpassChannelTypes.BiampDownStack:
                case BandpassChannelTypes.BiampSub:
                case BandpassChannelTypes.BiampUpstack:
                    bandpass = ParserBandpass.Biamp;
                    break;
                case BandpassChannelTypes.Dual4Sub:
                case BandpassChannelTypes.Dual8Sub:
                case BandpassChannelTypes.Dual10Sub:
                case BandpassChannelTypes.Biamp7Sub:
                    bandpass = ParserBandpass.SpeakerBiamp;
                    break;
                case BandpassChannelTypes.Thin:
                    bandpass = ParserBandpass.Thin;
                    break;
                case BandpassChannelTypes.MidHigh:
                    bandpass = ParserBandpass.MidHigh;
                    break;
                case BandpassChannelTypes.MidLow:
                    bandpass = ParserBandpass.MidLow;
                    break;
                default:
                    TelnetLog.Assert(false);
                    break;
            }

            return bandpass;
        }

        /// <summary>
        /// A forward-firing circuit always gets Presets_1_CardInsFwd, whatever the level. A
        /// rear-firing one gets reverse preset 2, 3 or 4 for On, LowMid or Mid. Values outside the
        /// four cases give NotSpecified.
        /// </summary>
        private ParserCardioid LookupCardioid(Cardioid cardioidConfig, bool isRearFiring)
        {
            ParserCardioid cardioid = ParserCardioid.NotSpecified;
            switch (cardioidConfig)
            {
                case Cardioid.On:
                    cardioid = isRearFiring ? ParserCardioid.Presets_2_CardInsRev : ParserCardioid.Presets_1_CardInsFwd;
                    break;
                case Cardioid.LowMid:
                    cardioid = isRearFiring ? ParserCardioid.Presets_3_CardInsRev : ParserCardioid.Presets_1_CardInsFwd;
                    break;
                case Cardioid.Mid:
                    cardioid = isRearFiring ? ParserCardioid.Presets_4_CardInsRev : ParserCardioid.Presets_1_CardInsFwd;
                    break;
                case Cardioid.NotSpecified:
                    cardioid = ParserCardioid.NotSpecified;
                    break;
            }

            return cardioid;
        }

        /// <summary>
        /// Builds blur parameters for a circuit, one BlurPresetParams per bandpass whose associated
        /// bandpass is a RackBandpass inside a PMRackModel that contains its amp node. Other
        /// bandpasses are skipped without an error line. Entries are grouped by amp node in
        /// _blurPresets. Speaker and sub are chosen as in FindDPDAPresetCircuit, but the downfill
        /// rule also accepts a VERTEC top box and no version switch applies.
        /// </summary>
        public void FindBlurPresetCircuit(ISendSpeakerTuning viewModel, ISpeakerCircuit circuit)
        {
            SpeakerTuningData tuning = viewModel.TuningData;

            SpeakerModel circuitSpeaker = circuit.SpeakerModel;
            SpeakerModel presetSpeaker;
            SpeakerModel presetSub;

            Crossover crossover = tuning.Crossover;
            bool downfill = false;

            if (circuitSpeaker.IsSub)
            {
                presetSpeaker = tuning.TopBox;
                presetSub = circuitSpeaker;
            }
            else
            {
                presetSpeaker = circuitSpeaker;
                presetSub = tuning.Sub;
            }

            // Every SpeakerModel whose Model is VTX_V25 or VTX_V25_II is looked up as the single
            // SpeakerModels entry for that family.
            if (presetSpeaker.Model == Model.VTX_V25)
            {
                presetSpeaker = SpeakerModels.VTX_V25;
            }
            else if (presetSpeaker.Model == Model.VTX_V25_II)
            {
                presetSpeaker = SpeakerModels.VTX_V25_II;
            }

            if (presetSpeaker.Model == Model.F_SERIES || presetSpeaker.Model == Model.CS_SERIES)
            {
                if (tuning.TopBox.Model == Model.VTX_A  ||
                    tuning.TopBox.Model == Model.VTX_F  ||
                    tuning.TopBox.Model == Model.VERTEC)
                {
                    downfill = true;
                }
            }

            if (presetSpeaker == SpeakerModels.VT4886)
            {
                if (tuning.TopBox.Model == Model.VTX_A || 
                    tuning.TopBox.Model == Model.VTX_F ||
                    tuning.TopBox.Model == Model.VERTEC)
                {
                    downfill = true;
                }
            }

            if (presetSpeaker.Model == Model.VTX_V20)
            {
                if (tuning.TopBox.Model == Model.VTX_V25_CS || tuning.TopBox.Model == Model.VTX_V25_II)
                {
                    downfill = true;
                }
            }

            foreach (IBandpass unknownBandpass in circuit.Bandpasses)
            {
                RackBandpass bandpass = unknownBandpass.AssociatedBandpass as RackBandpass;
                if (bandpass != null)
                {
                    IChannelData cd = bandpass;

                    Node ampNode = NodeCollectionManager.Instance.GetNodeByKey(cd.DeviceKey) as Node;
                    PMRackModel rack = bandpass.ParentContainer as PMRackModel;

                    // The rack must contain the amp node itself; a bandpass whose amp lives
                    // elsewhere produces no entry.
                    if (rack != null && rack.Contains(ampNode.Key))
                    {
                        string model = FindAmpModel(ampNode, rack);
                        ParserAmpType amp = LookupAmpType(ampNode.ProductName, model);

                        ParserBandpass bandpassType = LookupBandpass(bandpass.Type);

                        // Groups are matched by node reference, so two circuits driving channels
                        // of the same amp end up in one group.
                        AmpBlurPresets preset = _blurPresets.Find(p => p.Node == ampNode);
                        if (preset == null)
                        {
                            preset = new AmpBlurPresets(ampNode);
                            _blurPresets.Add(preset);
                        }

                        int channel = cd.ChannelNumber;

                        // A downfill channel is looked up with the top box as its sub, no throw,
                        // None_Downfill and no cardioid. The tuning's throw, crossover and
                        // cardioid are ignored here.
                        if (downfill)
                        {
                            preset.Params.Add(
                                new BlurPresetParams()
                                {
                                    AmpType = amp,
                                    SpeakerType = presetSpeaker,
                                    SubType = tuning.TopBox,
                                    Throw = Throw.Unspecified,
                                    Crossover = Crossover.None_Downfill,
                                    Cardioid = ParserCardioid.NotSpecified,
                                    BandpassType = bandpassType,
                                    Channel = channel,
                                    Bandpass = bandpass,
                                    SendFlag = tuning.SendFlag
                                });
                        }
                        else
                        {
                            bool isRearFiring = viewModel.IsCircuitRearFiring(circuit.Id);
                            ParserCardioid cardioid = ParserCardioid.NotSpecified;
                            Throw throwType = tuning.Throw;

                            // Sub circuits other than VRX915M choose their cardioid here. VTX_M20
                            // or M22 speakers force Narrow throw and forward cardioid. An F18S sub
                            // gets rear or forward cardioid, unless the speaker is CSX series and
                            // the tuning cardioid is not On, in which case it gets none. Every
                            // other sub gets LookupCardioid(On) and no throw. Non-sub circuits
                            // keep the tuning throw and no cardioid.
                            if (circuitSpeaker.IsSub && presetSpeaker != SpeakerModels.VRX915M)
                            {
                                if (presetSpeaker == SpeakerModels.VTX_M20 || presetSpeaker == SpeakerModels.VTX_M22)
                                {
                                    throwType = Throw.Narrow;
                                    cardioid = ParserCardioid.Presets_1_CardInsFwd;
                                }
                                else if (presetSub == SpeakerModels.VTX_F18S)
                                {
                                    if (!presetSpeaker.IsCSXSeries || tuning.Cardioid == Cardioid.On)
                                    {
                                        cardioid = isRearFiring ? ParserCardioid.Presets_CardioidRear : ParserCardioid.Presets_1_CardInsFwd;
                                    }
                                }
                                else
                                {
                                    cardioid = LookupCardioid(Cardioid.On, isRearFiring);
                                    throwType = Throw.Unspecified;
                                }
                            }

                            // crossover is a local shared across the bandpass loop, so this
                            // rewrite carries over to later bandpasses of the same circuit.
                            // Applying it again changes nothing.
                            if (circuitSpeaker == SpeakerModels.VTX_V20)
                            {
                                if (crossover == Crossover.Presets_VT4886_80_56)
                                {
                                    crossover = Crossover.CsCrossover_VT4886CS_80_56;
                                }
                            }

                            preset.Params.Add(
                                new BlurPresetParams()
                                {
                                    AmpType = amp,
                                    SpeakerType = presetSpeaker,
                                    SubType = presetSub,
                                    Throw = throwType,
                                    Crossover = crossover,
                                    Cardioid = cardioid,
                                    BandpassType = bandpassType,
                                    Channel = channel,
                                    Bandpass = bandpass,
                                    SendFlag = tuning.SendFlag
                                });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queries PresetsDrivePack on seven keys. Speaker and sub are matched through
        /// GetHashCode(), so those codes must equal the stored IDs; the enum keys are compared as
        /// int values. The assert expects exactly one row, but only the first is used.
        /// </summary>
        private void SendDrivePackPreset(DrivePackPreset preset, bool isTest)
        {
            IEnumerable<PresetsDatabaseDataSet.PresetsDrivePackRow> rows = from p in PresetDatabase.Instance.DataSet.PresetsDrivePack
                                                                           where (p.SpeakerID == preset.Speaker.GetHashCode() &&
                                                                                  p.SubID == preset.Sub.GetHashCode() &&

                                                                                  p.ThrowID == (int)preset.Throw &&
                                                                                  p.CrossoverID == (int)preset.Crossover &&
                                                                                  p.CardioidID == (int)preset.Cardioid &&
                                                                                  p.BandpassID == (int)preset.Bandpass &&
                                                                                  p.VersionID == preset.Version)
                                                                           select p;

            TelnetLog.Assert(rows.Count() == 1);

            var row = rows.FirstOrDefault();
            // A miss adds one line: node address, speaker, crossover text and sub, then throw and
            // cardioid only when they are specified, then bandpass. The line has no amp type or
            // channel.
            if (row == null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(preset.Node.Address.ToString());
                sb.Append(" ");
                sb.Append(preset.Speaker.ToString());
                sb.Append(" ");
                sb.Append(FormatCrossover(preset.Crossover));
                sb.Append(" ");
                sb.Append(preset.Sub.ToString());
                if (preset.Throw != Throw.Unspecified)
                {
                    sb.Append(" ");
                    sb.Append(preset.Throw.ToString());
                }
                if (preset.Cardioid != ParserCardioid.NotSpecified)
                {
                    sb.Append(" ");
                    sb.Append(preset.Cardioid.ToString());
                }
                sb.Append(" ");
                sb.Append(preset.Bandpass.ToString());

                _errorString.AppendLine(sb.ToString());
            }
            else
            {
                if (!isTest)
                {
                    // Drive-pack values always come from the Presets_DPDA table, with amp type
                    // Presets_Amp_I_TECH_HD, channel 0 and no object remapping.
                    int dbPresetIndex = rows.FirstOrDefault().PresetID;
                    SendDownSVs(preset.Node, ParserAmpType.Presets_Amp_I_TECH_HD, dbPresetIndex, ParserValueTable.Presets_DPDA, preset.SendFlag);
                }
                // Runs in test mode too, so a test pass still tags each powered-speaker bandpass
                // with the preset name it would use.
                foreach (PoweredSpeakerBandpass bp in preset.Bandpasses.OfType<PoweredSpeakerBandpass>())
                {
                    bp.PresetInfo = new PresetInfo(preset.Node.Key, bp.ChannelNumber, row.PresetName);
                }
            }
        }

        /// <summary>
        /// Downfill values outside the three cases also give None_Downfill.
        /// </summary>
        private Crossover DownfillToCrossover(Downfill df)
        {
            Crossover crossover = Crossover.None_Downfill;
            switch (df)
            {
                case Downfill.No:
                    crossover = Crossover.None_Downfill;
                    break;
                case Downfill.Yes3246:
                    crossover = Crossover.None_Downfill_3246;
                    break;
                case Downfill.Yes3266:
                    crossover = Crossover.None_Downfill_3266;
                    break;
            }

            return crossover;
        }

        /// <summary>
        /// Applies the final key changes before the lookup: the subcompact crossover swap, the
        /// rear-cardioid collapse, and no crossover with an empty sub for Flat or Full bandpasses.
        /// That last step is skipped only when the speaker is a VTX_V20 model and the stored
        /// crossover is None_Downfill, so those downfill channels keep their keys. The bandpass
        /// always receives a PresetInfo, named NotFound on a miss.
        /// </summary>
        private void SendBlurPresets(AmpBlurPresets preset, BlurPresetParams pparams, bool isTest)
        {
            SpeakerModel sub = pparams.SubType;

            Crossover crossover = CheckSubcompactCrossover(pparams.SpeakerType, pparams.BandpassType, pparams.Crossover);
            ParserCardioid cardioid = CheckRearCardioid(pparams.SpeakerType, pparams.Cardioid);

            if (pparams.BandpassType == ParserBandpass.Flat || pparams.BandpassType == ParserBandpass.Full)
            {
                if (pparams.SpeakerType.Model != Model.VTX_V20 || pparams.Crossover != Crossover.None_Downfill)
                {
                    crossover = Crossover.None;
                    sub = SpeakerModels.Empty;
                }
            }

            // AmpType is passed twice: once as the database key, and once as the amp given to
            // SendDownSVs and written into the error text.
            string presetName = LookupBlurPreset(preset.Node, pparams.AmpType, pparams.SpeakerType, sub, pparams.Throw,
                                                  crossover, cardioid, pparams.BandpassType, pparams.Channel,
                                                  pparams.AmpType,
                                                    pparams.SendFlag,
                                                  isTest);

            pparams.Bandpass.PresetInfo = new PresetInfo(preset.Node.Key, pparams.Channel, presetName);
        }


        /// <summary>
        /// Only a VT4886 on a MidLow bandpass is remapped. Each of its three Presets_VT4886
        /// crossovers becomes the matching CsCrossover_VT4886CS one. Every other combination is
        /// returned unchanged.
        /// </summary>
        private Crossover CheckSubcompactCrossover(SpeakerModel speaker, ParserBandpass bandpass, Crossover crossover)
        {
            if (speaker == SpeakerModels.VT4886 && bandpass == ParserBandpass.MidLow)
            {
                if (crossover == Crossover.Presets_VT4886_80_56)
                {
                    return Crossover.CsCrossover_VT4886CS_80_56;
                }
                else if (crossover == Crossover.Presets_VT4886_90_56)
                {
                    return Crossover.CsCrossover_VT4886CS_90_56;
                }
                else if (crossover == Crossover.Presets_VT4886_90_3366)
                {
                    return Crossover.CsCrossover_VT4886CS_90_3366;
                }
            }

            return crossover;
        }

        /// <summary>
        /// For VT4887A, VT4887 and VT4886, the three numbered reverse cardioid presets collapse to
        /// Presets_CardioidRear, and other cardioid values pass through. VRX series speakers always
        /// lose the cardioid key.
        /// </summary>
        private ParserCardioid CheckRearCardioid(SpeakerModel speaker, ParserCardioid cardioid)
        {
            if (speaker == SpeakerModels.VT4887A || speaker == SpeakerModels.VT4887 || speaker == SpeakerModels.VT4886)
            {
                if (cardioid == ParserCardioid.Presets_2_CardInsRev ||
                    cardioid == ParserCardioid.Presets_3_CardInsRev ||
                    cardioid == ParserCardioid.Presets_4_CardInsRev)
                {
                    return (ParserCardioid.Presets_CardioidRear);
                }
            }
            else if (speaker.IsVRXSeries)
            {
                return ParserCardioid.NotSpecified;
            }

            return cardioid;
        }

        /// <summary>
        /// Queries PresetsVTX on seven keys, then prefers the row whose ChannelNumID equals the
        /// channel. usePerChannelPreset does two things: it allows falling back to the first
        /// matching row of any channel, and it turns on object-address remapping in SendDownSVs.
        /// Example: for a per-channel speaker with rows only for channel 1, a request for channel 3
        /// picks the channel-1 row, and its values are remapped onto channel 3 objects.
        /// </summary>
        private string LookupBlurPreset(Node node, ParserAmpType amp, SpeakerModel speaker, SpeakerModel sub, Throw throwType, Crossover crossover, ParserCardioid cardioid, ParserBandpass bandpass, int channel, ParserAmpType origAmp, TuningDataStatus sendFlag, bool isTest)
        {
            bool usePerChannelPreset = (amp == ParserAmpType.Presets_Amp_I_TECH_4x3500 ||
                                        speaker.IsVRXSeries ||
                                        speaker.IsVTX_FSeries ||
                                        speaker.IsVTX_MSeries ||
                                        speaker.Model == Model.VTX_V20);

            IEnumerable<PresetsDatabaseDataSet.PresetsVTXRow> rows = from p in PresetDatabase.Instance.DataSet.PresetsVTX
                                                                     where (p.AmpID == (int)amp &&
                                                                            p.SpeakerID == speaker.GetHashCode() &&
                                                                            p.SubID == sub.GetHashCode() &&
                                                                            p.ThrowID == (int)throwType &&
                                                                            p.CrossoverID == (int)crossover &&
                                                                            p.CardioidID == (int)cardioid &&
                                                                            p.BandpassID == (int)bandpass)
                                                                     select p;

            var row = rows.FirstOrDefault(r => r.ChannelNumID == channel);
            if (row == null)
            {
                if (usePerChannelPreset)
                {
                    row = rows.FirstOrDefault();
                }
            }

            if (row == null)
            {
                // Error lines take the form "amp:address speaker crossover sub [throw] [cardioid]
                // bandpass chN". Throw and cardioid are left out when unspecified.
                StringBuilder sb = new StringBuilder();
                sb.Append(origAmp);
                sb.Append(":");
                sb.Append(node.Address.ToString());
                sb.Append(" ");
                sb.Append(speaker.ToString());
                sb.Append(" ");
                sb.Append(FormatCrossover(crossover));
                sb.Append(" ");
                sb.Append(sub.ToString());
                if (throwType != Throw.Unspecified)
                {
                    sb.Append(" ");
                    sb.Append(throwType.ToString());
                }
                if (cardioid != ParserCardioid.NotSpecified)
                {
                    sb.Append(" ");
                    sb.Append(cardioid.ToString());
                }
                sb.Append(" ");
                sb.Append(bandpass.ToString());
                sb.Append(" ch");
                sb.Append(channel.ToString());

                _errorString.AppendLine(sb.ToString());

                return NotFound;
            }
            else
            {
                if (!isTest)
                {
                    // The value table is chosen per row by SVDataTableID, so a blur preset can
                    // read from any table GetSVValues handles.
                    SendDownSVs(node, origAmp, row.PresetID, (ParserValueTable)row.SVDataTableID, sendFlag, channel, usePerChannelPreset);
                }

                return row.PresetName;
            }
        }

        /// <summary>
        /// Writes every value of a preset to the node's state variables. The venue serialization
        /// culture is pushed while values are converted, and the finally block pops it even when a
        /// write throws. channel and doMapping only affect values with a nonzero object address.
        /// </summary>
        private void SendDownSVs(Node node, ParserAmpType origAmp, int dbPresetIndex, ParserValueTable valueTable, TuningDataStatus sendFlag, int channel = 0, bool doMapping = false)
        {
            try
            {
                TeltaNexCulture.PushSerializationVenueCulture();

                // The query is deferred LINQ over the already-filled tables, so Any() and the loop
                // below each run the join.
                IEnumerable<SVInfo> svValues = GetSVValues(dbPresetIndex, valueTable);

                TelnetLog.Assert(svValues.Any());
                FourByte mappedSvObjAddr = new FourByte();
                foreach (var p in svValues)
                {
                    // When the tuning flag is SaveDrivePack, values whose ProcessType is Use or
                    // DSP_Config are skipped and all others are written.
                    if (sendFlag == TuningDataStatus.SaveDrivePack
                        && (p.ProcessType == ProcessingType.Use || p.ProcessType == ProcessingType.DSP_Config))
                    {
                        continue;
                    }

                    // at least one of the values in the preset-sv xml files was generated with the j1400
                    // dsp power library which sets the object address of the VirtualDevice object (0x2000001
                    // in the s2400)
                    StateVariable sv;
                    // ObjAddr 0 means a node-level SV addressed by SVID alone. Any other address
                    // selects an object in the node's first virtual device.
                    if (p.ObjAddr == 0)
                    {
                        sv = node.NodeManager.StateVariables[(ushort)p.SVID];
                    }
                    else
                    {
                        TELTANEX.VALRIBEX.Storage.Object obj;

                        // magic numbers!
                        if (doMapping)
                        {
                            // With mapping on, the unmapped object is looked up first. The address
                            // is rewritten, with its b0 field set to the channel, only when the
                            // object's name starts with "Ch" followed by a digit, or by a space
                            // and a digit; the object is then looked up again. Example: "Ch1
                            // Mixer" and "Ch 12 Mixer" qualify, while "Amp1 Mixer" keeps the
                            // original object.
                            obj = node.VirtualDevices[0].Objects[(uint)p.ObjAddr];
                            /*
						the object name is very useful here. its form is "Ch XX Mixer" or i guess AmpXX Mixer" in the old
						preset import/export utility, but unfortunately some of the objects in bridged mode were still called
						Ch XX Mixer, which caused problems with the old utility. the new import
						/export utility changed those bridged mode Ch XX names to AmpXX, which shd solve the problem. so if
						you do use the old import/export utility to change something it might not work, so use the new version.
						i'm putting this in here so we make sure it's not a problem -- if it was always "Ch XX Mixer", then
						all that nonsense i configured in the presetS really doesn't matter, and we can just assign all of the
						objaddrs for each amp rather than the messy way we have it now (which involves pretending that amp 3
						in a I-Tech 4x3500 HD is two I-Tech HDs, thus mapping the objaddrs for amp 3 in that case to the ones
						for I-Tech HD amp 1, etc
						 */
                            if (obj.Name.Length >= 4 && obj.Name.StartsWith("Ch") &&
                                (char.IsDigit(obj.Name[2]) || (obj.Name[2] == ' ' && char.IsDigit(obj.Name[3]))))
                            {
                                mappedSvObjAddr.uval = (uint)p.ObjAddr;

                                mappedSvObjAddr.b0 = (byte)channel;
                                // setting the 2 highest bytes won't have any effect, it seems. i guess we could
                                // add some bounds checks, but it's irrelevant.

                                obj = node.VirtualDevices[0].Objects[mappedSvObjAddr.uval];
                            }
                        }
                        else
                        {
                            obj = node.VirtualDevices[0].Objects[(uint)p.ObjAddr];
                        }

                        sv = obj.StateVariables[(ushort)p.SVID];
                    }


                    // A null SV from the lookup is skipped without logging.
                    if (sv != null)
                    {
                        eSvValueTypes dataType = (eSvValueTypes)p.DataType;
                        if (dataType == eSvValueTypes.Binary || dataType == eSvValueTypes.Broadcast)
                        {
                            // leaving this in for eqdataint preset svs, which are binary
                            if (p.Value != null)
                            {
                                // fucking RIDICULOUS
                                // 16-byte blocks, but it only has a 100-byte limit from DAT32, so of course
                                // data blocksize is 100-bytes. wtf.
                                int blockIdx = Int32.Parse(p.Value);
                                // Binary and broadcast values store a block ID rather than the
                                // data. All rows with that ID are concatenated in DummyID order;
                                // for example, blocks of 100, 100 and 40 bytes give one 240-byte
                                // array. With no matching blocks, the SV receives null.
                                var blocks = from b in PresetDatabase.Instance.DataSet.Blocks
                                             where b.BlockID == blockIdx
                                             orderby b.DummyID
                                             select b;

                                int allBlocksLen = 0;
                                byte[] allBlocks = null;
                                foreach (var block in blocks)
                                {
                                    byte[] tmp = new byte[allBlocksLen + block.Block.Length];
                                    if (allBlocksLen > 0)
                                    {
                                        Buffer.BlockCopy(allBlocks, 0, tmp, 0, allBlocksLen);
                                    }
                                    Buffer.BlockCopy(block.Block, 0, tmp, allBlocksLen, block.Block.Length);
                                    allBlocks = tmp;
                                    allBlocksLen += block.Block.Length;
                                }

                                sv.SetValue(null, allBlocks);
                            }
                        }
                        else
                        {
                            // empty p.Value means to set the SV value to its NVRAM/default value
                            if (p.Value == null) 
                            {
                                // remove redundancy of setting sv to default value
                                if (sv.Value != sv.DefaultValue) 
                                {
                                    sv.SetValue(null, sv.DefaultValue); 
                                }
                            }
                            else
                            {
                                // A non-null string is converted by SVTypeConverter.Cast according
                                // to the row's data type before it is written.
                                sv.SetValue(null, SVTypeConverter.Cast(dataType, p.Value));
                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                TeltaNexCulture.PopVenueCulture();
            }
        }

        /// <summary>
        /// First fills the chosen per-family value table from the database. It then joins that
        /// table's rows for this preset to SVAddresses on SVAddressID = IDX, giving one SVInfo per
        /// joined pair. Value rows without a matching address row drop out of the join. Table
        /// values other than the five listed leave the result null.
        /// </summary>
        private static IEnumerable<SVInfo> GetSVValues(int dbPresetIndex, ParserValueTable table)
        {
            IEnumerable<SVInfo> svValues = null;
            switch (table)
            {
                case ParserValueTable.Presets_DPDA:
                    PresetDatabase.Instance.SVValues_DPDATableAdapterFill();
                    svValues = from vv in PresetDatabase.Instance.DataSet.SVValues_DPDA.Where(vv => vv.PresetID == dbPresetIndex)
                               join aa in PresetDatabase.Instance.DataSet.SVAddresses on vv.SVAddressID equals aa.IDX
                               select new SVInfo(vv, aa);
                    break;
                case ParserValueTable.Presets_VTX:
                    PresetDatabase.Instance.SVValues_VTXTableAdapterFill();
                    svValues = from vv in PresetDatabase.Instance.DataSet.SVValues_VTX.Where(vv => vv.PresetID == dbPresetIndex)
                               join aa in PresetDatabase.Instance.DataSet.SVAddresses on vv.SVAddressID equals aa.IDX
                               select new SVInfo(vv, aa);
                    break;
                case ParserValueTable.Presets_Vertec:
                    PresetDatabase.Instance.SVValues_VertecTableAdapterFill();
                    svValues = from vv in PresetDatabase.Instance.DataSet.SVValues_Vertec.Where(vv => vv.PresetID == dbPresetIndex)
                               join aa in PresetDatabase.Instance.DataSet.SVAddresses on vv.SVAddressID equals aa.IDX
                               select new SVInfo(vv, aa);
                    break;
                case ParserValueTable.Presets_VRX:
                    PresetDatabase.Instance.SVValues_VRXTableAdapterFill();
                    svValues = from vv in PresetDatabase.Instance.DataSet.SVValues_VRX.Where(vv => vv.PresetID == dbPresetIndex)
                               join aa in PresetDatabase.Instance.DataSet.SVAddresses on vv.SVAddressID equals aa.IDX
                               select new SVInfo(vv, aa);
                    break;
                case ParserValueTable.Presets_VTX_F:
                    PresetDatabase.Instance.SVValues_VTX_FTableAdapterFill();
                    svValues  = from vv in PresetDatabase.Instance.DataSet.SVValues_VTX_F.Where(vv => vv.PresetID == dbPresetIndex)
                                join aa in PresetDatabase.Instance.DataSet.SVAddresses on vv.SVAddressID equals aa.IDX
                                select new SVInfo(vv, aa);
                    break;
            }

            return svValues;
        }

        /// <summary>
        /// Crossover.None prints as "no-crossover". Every other value prints as its enum name with
        /// the first character removed.
        /// </summary>
        private string FormatCrossover(Crossover crossover)
        {
            if (crossover == Crossover.None)
            {
                return "no-crossover";
            }

            string result = crossover.ToString();
            return result.Substring(1, result.Length - 1);
        }

        /// <summary>
        /// Reading returns all accumulated miss lines. Setting replaces them, and a null or empty
        /// value leaves the buffer empty.
        /// </summary>
        public string ErrorString
        {
            get { return _errorString.ToString(); }
            set
            {
                _errorString.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    _errorString.Append(value);
                }
            }
        }
    }
}
