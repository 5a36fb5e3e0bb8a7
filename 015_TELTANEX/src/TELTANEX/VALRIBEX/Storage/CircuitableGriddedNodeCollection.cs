/*
 * Keeps a grid of speaker circuits beside the base class's grid of venue items, indexed
 * [column][row]. Cells that share a circuit hold the same SpeakerCircuit object and Id. Automatic
 * circuiting splits each column into runs of one model, gets box counts per circuit from
 * PhysicsCircuiting, and gives each group the lowest free Id; CircuitCellsInColumn and
 * UnCircuitCellsInColumn merge or split circuits by hand. Mode and template setters rebuild
 * circuits, then copy the new value onto aliased arrays by reflection. Per-column LAC state sits
 * in ColumnLACData entries, is reached through the nested column adapter, and has its EQ data
 * cleared on each circuiting change. Column and item changes rebuild the affected circuits, and
 * XML writes circuits, their cell positions and LAC data, then reads them back in the same shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using TELTANEX.VALRIBEX.Storage.PhysicsCircuiting;
using Storage.RackBuilder;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using Convert = System.Convert;
using Point = System.Drawing.Point;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Adds circuits, LAC data, rack templates, tuning data and alias syncing on top of gridded
    /// item storage. _circuits follows the base grid's column and row shape and has to be reshaped
    /// whenever the grid changes, which the column and item overrides near the end of the class do.
    /// </summary>
    public class CircuitableGriddedNodeCollection : GriddedNodeCollection, IInitializeCircuitAssociations, IAmplifiableVenueItemContainer, ICircuitableVenueItemContainer, Interfaces.IHaveICircuits, IHaveAssociatedRackOrientation, ISupportRearFiringVenueItems, ISpeakerTuningData, ISendSpeakerTuning, Interfaces.INodeCollectionId
    {
        /// <summary>
        /// Callback for one run of identical adjacent models in a column. It gets the target boxes
        /// per circuit, the run's cells (X is the column, Y the row) and the run's model;
        /// SetCircuitGroup is the handler passed in by the traversal methods.
        /// </summary>
        public delegate void CircuitGroupDelegate(int speakerPerCircuit, List<Point> speakerPositions, SpeakerModel speaker);

        /// <summary>
        /// A null entry means the cell has no circuit. Because shared cells hold one object, code
        /// that needs each circuit once calls Distinct() on a column or on the GetCircuits result.
        /// </summary>
        protected SpeakerCircuit[][] _circuits;
        protected BasicCircuitModes _topBoxCircuitMode;
        protected BasicCircuitModes _subwooferCircuitMode;
        /// <summary>
        /// Drives LowFrequencyMode through its bandpass labels, and its OutputWiringMode changes
        /// are watched while it is a VRackTemplate; _subTemplate beside it is stored, serialized
        /// and checked by CanBeAmplified but does not trigger a rebuild.
        /// </summary>
        protected IRackTemplate _rackTemplate;
        protected IRackTemplate _subTemplate;
        protected SubwooferModes _subMode;
        protected LowFrequencyModes _lowFrequencyMode;
        protected SmallboxModes _smallboxMode;
        protected VTX_V20Modes _vtxV20Mode;
        /// <summary>
        /// Filled in the constructor; GetPMNCMInstance looks it up again if it is still null when a
        /// generic-speaker method needs it.
        /// </summary>
        protected IPMNodeCollectionManager _pmNCM;

        /// <summary>
        /// Static and shared by all instances; used only by the string converters for the circuit
        /// mode enums during XML reads and writes.
        /// </summary>
        private static readonly IEnumDescConverterCache _enumDescrCache = ServiceLocator.Instance.GetService<IEnumDescConverterCache>();

        /// <summary>
        /// Flipped, not set, on each circuiting change, so every change raises a CircuitingChanged
        /// notification; its true or false value carries no meaning of its own.
        /// </summary>
        private bool _circuitingChanged;
        private int _amplificationOrder = -1;
        private SpeakerTuningData _tuningData;
        private bool _disposed;
        /// <summary>
        /// One entry per column holding that column's LAC helper, column adapter and raw LAC bytes.
        /// It stays null until ReInitializeSizing or a column insert first sizes it, which is why
        /// the LAC query methods test for null.
        /// </summary>
        private ColumnLACData[] _lacColumns;

        /// <summary>
        /// The container's number, unique among the venue's containers.
        /// </summary>
        public ushort ID { get; set; }

        /// <summary>
        /// Defaults are set through the properties, so the mode setters and RackTemplate each run
        /// ReInitializeCircuiting before InsertColumn(0) adds the first column. That insert then
        /// creates the first column's circuit and LAC slots through RaiseColumnInsertedEvent.
        /// </summary>
        public CircuitableGriddedNodeCollection(string name, bool invertYAxis = true, IVenueElementKey key = null)
            : base(name, key)
        {
            IsDistributedFill = false;
            IsStackedOnEnd = false;
            AliasedArrays = new List<CircuitableGriddedNodeCollection>();
            AliasedArrayKeys = new List<IVenueElementKey>();
            // Read by the column adapter's CanPositionSpeakers to decide which box of a stacked
            // pair must be the lighter one.
            InvertYAxis = invertYAxis;

            // Each of these setters rebuilds the circuiting and syncs aliases only when the new
            // value differs from the stored field.
            TopBoxCircuitMode = BasicCircuitModes.TwoBox;
            SubwooferCircuitMode = BasicCircuitModes.OneBox;
            SubMode = SubwooferModes.Parallel;
            SmallboxMode = SmallboxModes.Biamped;
            VTX_V20Mode = VTX_V20Modes.Active;
            // Unlike the mode setters, the RackTemplate setter has no equality check; it also
            // derives LowFrequencyMode from the template's labels and subscribes to the template's
            // wiring-mode changes.
            RackTemplate = new VRack2ChannelTemplate();
            AssociatedRackOrientation = HouseOrientation.None;
            SpareChannelRackOrientation = HouseOrientation.None;
            RearFiringSpeakers = new List<IVenueItem>();
            TuningData = new SpeakerTuningData();

            // set up initial circuit collection
            _circuits = new SpeakerCircuit[1][];
            _circuits[0] = new SpeakerCircuit[0];

            // subscribe to events changing rack templates
            RackTemplateManager.Instance.TemplateReplaced += Instance_TemplateReplaced;
            RackTemplateManager.Instance.TemplateRemoved += Instance_TemplateRemoved;

            // set up default / suggested rack values when adding to a render rack
            DefaultColumnHeight = 1;
            SuggestedOffsetFrom = OffsetOrientation.BOTTOM;
            SuggestedRackRegion = new Size(700, 1800);

            // Runs last so the grid gains its first column after all defaults exist;
            // RaiseColumnInsertedEvent below then reshapes _circuits and _lacColumns to match.
            InsertColumn(0);
            _pmNCM = ServiceLocator.Instance.GetService<IPMNodeCollectionManager>();
        }

        public List<IVenueElementKey> AliasedArrayKeys { get; set; }
        public List<CircuitableGriddedNodeCollection> AliasedArrays { get; set; }
        /// <summary>
        /// Builds a new list on each read, with this instance first; entries repeated in
        /// AliasedArrays are not removed.
        /// </summary>
        public List<CircuitableGriddedNodeCollection> AliasedArraysPlusSelf
        {
            get
            {
                var list = new List<CircuitableGriddedNodeCollection> { this };

                list.AddRange(AliasedArrays);
                return list;
            }
        }
        public bool InvertYAxis { get; set; }
        public bool IsStackedOnEnd { get; set; }
        public bool IsUsingArrayFrame { get; set; }
        public bool IsDistributedFill { get; set; }
        public bool IsRotatated { get; set; }
        public bool IsSideBySide { get; set; }
        public bool IsMonitor { get; set; }
        /// <summary>
        /// Both side flags come only from AssociatedRackOrientation, so None or any other
        /// orientation makes both false.
        /// </summary>
        public bool IsRightSide { get { return AssociatedRackOrientation == HouseOrientation.Right; } }
        public bool IsLeftSide { get { return AssociatedRackOrientation == HouseOrientation.Left; } }
        /// <summary>
        /// Constant false here. GetCircuitsSortedInsideToOutside, SetCircuitGroup and
        /// GetCircuitGroupParams read it to choose between sequential and centre-out circuit
        /// layouts.
        /// </summary>
        public bool IsMirrored { get { return false; } }

        [Browsable(false)]
        protected List<IVenueItem> RearFiringSpeakers { get; set; }

        public bool CircuitingChanged { get { return _circuitingChanged; } }

        /// <summary>
        /// A stack of -1 means every column. The LAC EQ filter data for that scope is cleared
        /// before the flag flips, because EQ data belongs to the circuits being replaced.
        /// </summary>
        protected void ToggleCircuitingChangedFlag(int stack = -1)
        {
            ClearLacEQsFromStack(stack);
            _circuitingChanged = !_circuitingChanged;
            NotifyOfPropertyChange(() => CircuitingChanged);
        }

        /// <summary>
        /// -1 clears each column's helper; any other value indexes _lacColumns directly with no
        /// range check, so callers pass an existing column.
        /// </summary>
        private void ClearLacEQsFromStack(int stack)
        {
            if (stack == -1)
            {
                foreach (var columnLacData in _lacColumns)
                {
                    columnLacData.LACHelper.ClearFilterData();
                }
            }
            else
            {
                _lacColumns[stack].LACHelper.ClearFilterData();
            }
        }

        /// <summary>
        /// Depends only on ProductName, which comes from the first item in the collection.
        /// </summary>
        public bool IsGeneric { get { return SpeakerArrayHelpers.IsGenericSpeaker(ProductName); } }

        [Browsable(false)]
        public ICircuit[][] Circuits { get { return _circuits; } }

        [Browsable(false)]
        public List<BandpassCopy> CopiedCircuitInfo { get; set; }

        [Browsable(false)]
        public BasicCircuitModes TopBoxCircuitMode
        {
            get { return _topBoxCircuitMode; }
            set
            {
                if (_topBoxCircuitMode != value)
                {
                    _topBoxCircuitMode = value;
                    ReInitializeCircuiting();
                    // Runs after the rebuild so aliases copy the final value. Each alias's own
                    // setter then rebuilds that alias. When aliases list each other, the copy back
                    // stops because the values already match, so the recursion ends.
                    UpdateAliasCGNCProperty(GetType().GetProperty("TopBoxCircuitMode"));
                }
            }
        }

        [Browsable(false)]
        public BasicCircuitModes SubwooferCircuitMode
        {
            get { return _subwooferCircuitMode; }
            set
            {
                if (_subwooferCircuitMode != value)
                {
                    _subwooferCircuitMode = value;
                    ReInitializeCircuiting();
                    UpdateAliasCGNCProperty(GetType().GetProperty("SubwooferCircuitMode"));
                }
            }
        }

        [Browsable(false)]
        public SubwooferModes SubMode
        {
            get { return _subMode; }
            set
            {
                if (_subMode != value)
                {
                    _subMode = value;
                    ReInitializeCircuiting();
                    UpdateAliasCGNCProperty(GetType().GetProperty("SubMode"));
                }
            }
        }

        public SmallboxModes SmallboxMode
        {
            get { return _smallboxMode; }
            set
            {
                if (_smallboxMode != value)
                {
                    _smallboxMode = value;
                    // Copied into TuningData before the rebuild, so tuning data already has the
                    // new smallbox mode when circuits are made.
                    TuningData.SmallboxMode = value;
                    ReInitializeCircuiting();
                    UpdateAliasCGNCProperty(GetType().GetProperty("SmallboxMode"));
                }
            }
        }

        public VTX_V20Modes VTX_V20Mode
        {
            get { return _vtxV20Mode; }
            set
            {
                if (_vtxV20Mode != value)
                {
                    _vtxV20Mode = value;
                    ReInitializeCircuiting();
                    UpdateAliasCGNCProperty(GetType().GetProperty("VTX_V20Mode"));
                }
            }
        }

        /// <summary>
        /// Virtual so derived containers can allow rotation; this class never rotates.
        /// </summary>
        public virtual bool CanRotate { get { return false; } }

        [Browsable(false)]
        public LowFrequencyModes LowFrequencyMode
        {
            get { return _lowFrequencyMode; }
            set
            {
                if (_lowFrequencyMode != value)
                {
                    _lowFrequencyMode = value;
                    ReInitializeCircuiting();
                    UpdateAliasCGNCProperty(GetType().GetProperty("LowFrequencyMode"));
                }
            }
        }

        /// <summary>
        /// Assigning even the same template rebuilds, because there is no equality check. If
        /// SetLowFrequencyMode changes the mode, the LowFrequencyMode setter rebuilds a second time
        /// and syncs aliases for that property too.
        /// </summary>
        public IRackTemplate RackTemplate
        {
            get { return _rackTemplate; }
            set
            {
                // Unsubscribes from the outgoing template first, so its wiring-mode changes no
                // longer reach this instance.
                SubscribeWiringMode(_rackTemplate, false);
                _rackTemplate = value;
                ReInitializeCircuiting();
                SetLowFrequencyMode();
                SubscribeWiringMode(_rackTemplate, true);
                UpdateAliasCGNCProperty(GetType().GetProperty("RackTemplate"));
            }
        }

        /// <summary>
        /// Plain storage; nothing in this class reads it or writes it to XML.
        /// </summary>
        public VRackOutputWiringModes AutoAmplifiedMode { get; set; }

        /// <summary>
        /// Rotates only arrays stacked on end: left-side arrays turn +90 degrees, while right-side
        /// and None both turn -90. Arrays not stacked on end get the identity transform.
        /// </summary>
        public Transform StackedOnEndTransform
        {
            get
            {
                if (IsStackedOnEnd)
                {
                    if (!IsLeftSide)
                    {
                        return new RotateTransform(-90);
                    }
                    return new RotateTransform(90);
                }
                return Transform.Identity;
            }
        }

        /// <summary>
        /// Unlike RackTemplate, no circuits are rebuilt. Tuning data is marked BoxesChanged
        /// instead, and the value is copied to aliases.
        /// </summary>
        public IRackTemplate SubTemplate
        {
            get { return _subTemplate; }
            set
            {
                _subTemplate = value;
                _tuningData.Dirty = TuningDataStatus.BoxesChanged;
                UpdateAliasCGNCProperty(GetType().GetProperty("SubTemplate"));
            }
        }

        /// <summary>
        /// Recomputed on each read from the current circuits and both templates; the template
        /// manager handlers raise its change notification.
        /// </summary>
        public bool CanBeAmplified
        {
            get
            {
                var circuits = GetCircuits();
                return SpeakerArrayHelpers.CanBeAmplified(circuits, RackTemplate, SubTemplate, this);
            }
        }

        public bool UseSpareChannels { get; set; }
        public HouseOrientation SpareChannelRackOrientation { get; set; }
        public HouseOrientation AssociatedRackOrientation { get; set; }

        public int AmplificationOrder
        {
            get { return _amplificationOrder; }
            set { _amplificationOrder = value; }
        }

        public SpeakerTuningData TuningData
        {
            get { return _tuningData; }
            set { _tuningData = value; }
        }

        /// <summary>
        /// Distinct skips a circuit repeated within one column; a circuit spanning columns is still
        /// checked once per column, which does not change the Any result.
        /// </summary>
        public bool HasAssociatedBandpass
        {
            get
            {
                return _circuits.Any(t => t.Distinct().Any(x => (x != null) && x.HasAssociatedBandpass));
            }
        }

        public bool HasUnassociatedBandpass
        {
            get
            {
                return _circuits.Any(t => t.Distinct().Any(x => (x != null) && x.HasUnassociatedBandpass));
            }
        }

        /// <summary>
        /// Shared circuits are checked once per cell they occupy; this changes only the work done,
        /// not the answer.
        /// </summary>
        public bool HasMutedCircuits
        {
            get
            {
                return _circuits.Any(t => t.Any(circuit => (circuit != null) &&
                                                           circuit.Bandpasses.Any(bandpass => bandpass.IsMuted)));
            }
        }

        /// <summary>
        /// No de-duplication: a circuit spanning three cells adds its bandpasses three times.
        /// </summary>
        public List<IBandpass> AllBandpasses
        {
            get
            {
                var bandpassList = new List<IBandpass>();

                foreach (var circuitArray in _circuits)
                {
                    foreach (var circuit in circuitArray)
                    {
                        if (circuit != null)
                        {
                            bandpassList.AddRange(circuit.Bandpasses);
                        }
                    }
                }

                return bandpassList;
            }
        }

        public Vector? SuggestedRackOffset { get; set; }

        public Size SuggestedRackRegion { get; set; }

        public OffsetOrientation SuggestedOffsetFrom { get; set; }

        public bool HasRearFiringSpeakers
        {
            get
            {
                return RearFiringSpeakers.Any();
            }
        }

        /// <summary>
        /// If GetAllModels yields nothing, All returns true, so such an array counts as all subs.
        /// </summary>
        public bool IsAllSubs
        {
            get
            {
                return SpeakerArrayHelpers.GetAllModels((GriddedNodeCollection)this).All(c => c.IsSub);
            }
        }

        public bool ContainsPassiveDevices
        {
            get { return AllVenueDevices.Any(d => d is IPassiveDeviceModel); }
        }

        public bool IsEmpty
        {
            get { return AllVenueDevices.Count == 0; }
        }

        /// <summary>
        /// True when both cells hold a speaker of the same model.
        /// </summary>
        public bool AreModelsTheSame(int column1, int row1, int column2, int row2)
        {
            // Out-of-range cells give false, and a null model in the first cell gives false even
            // when the second is also null.
            if (!IsPositionValid(column1, row1) || !IsPositionValid(column2, row2)) return false;
            var models = GNCSpeakerModels;
            return models[column1][row1] != null && models[column1][row1] == models[column2][row2];
        }

        /// <summary>
        /// A column of -1 gathers circuits from every column; any other value asks one column.
        /// While construction or deserialization is suspended, or before _lacColumns exists, an
        /// empty list comes back, so callers see no EQ data mid-load.
        /// </summary>
        public List<ICircuit> CircuitsWithLacEQs(int column)
        {
            var result = new List<ICircuit>();

            if (_lacColumns == null ||
                SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Constructor) ||
                SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Deserialization))
                return result;

            if (column != -1)
            {
                // A column at or beyond _lacColumns.Length gives an empty list instead of an index
                // error.
                if (_lacColumns.Length > column && _lacColumns[column].LACHelper.HasLAC_EQData())
                {
                    result = _lacColumns[column].LACHelper.CircuitsWithLacEQData(this);
                }
            }
            else if (_lacColumns.Any(col => col.LACHelper != null && col.LACHelper.HasLAC_EQData()))
            {
                foreach (var lacData in _lacColumns)
                {
                    result.AddRange(lacData.LACHelper.CircuitsWithLacEQData(this));
                }
            }
            return result;
        }

        /// <summary>
        /// Same gating as CircuitsWithLacEQs: it returns false mid-construction,
        /// mid-deserialization, or before LAC columns exist, and -1 means any column.
        /// </summary>
        public bool HasDelayOrGainSettings(int column)
        {
            if (_lacColumns == null ||
                SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Constructor) ||
                SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Deserialization))
                return false;

            if (column != -1)
            {
                if (_lacColumns.Length > column && _lacColumns[column].LACHelper.HasDelayOrGainData())
                {
                    return true;
                }
            }
            else if (_lacColumns.Any(col => col.LACHelper != null && col.LACHelper.HasDelayOrGainData()))
            {
                return _lacColumns.Any(col => col.LACHelper.HasDelayOrGainData());
            }
            return false;
        }

        /// <summary>
        /// Only VRackTemplate instances are watched; other template types are ignored for both
        /// subscribe and unsubscribe.
        /// </summary>
        private void SubscribeWiringMode(IRackTemplate template, bool subscribe)
        {
            var vrackTemplate = template as VRackTemplate;
            if (vrackTemplate == null)
                return;

            if (subscribe)
            {
                vrackTemplate.PropertyChanged += VRACK_PropertyChanged;
            }
            else
            {
                vrackTemplate.PropertyChanged -= VRACK_PropertyChanged;
            }
        }

        /// <summary>
        /// Reacts only to OutputWiringMode. LowFrequencyMode is recomputed under a Constructor
        /// suspension, so any rebuild it starts stops after resizing. One full rebuild then runs
        /// with the final mode, and the new wiring mode is pushed to aliases.
        /// </summary>
        private void VRACK_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("OutputWiringMode"))
            {
                return;
            }

            using (new SuspendAction(SuspendAction.SuspendActionType.Constructor))
            {
                SetLowFrequencyMode();
            }

            ReInitializeCircuiting();

            var vrackTemplate = _rackTemplate as VRackTemplate;
            if (vrackTemplate != null)
            {
                var newMode = vrackTemplate.OutputWiringMode;
                UpdateAliasTemplateForOutputWiringMode(newMode);
            }
        }

        /// <summary>
        /// Setting an alias's template raises that template's PropertyChanged, which runs the
        /// alias's VRACK_PropertyChanged while the Deserialization suspension is active. An alias
        /// sharing this template object already has the mode and is skipped.
        /// </summary>
        private void UpdateAliasTemplateForOutputWiringMode(VRackOutputWiringModes newmode)
        {
            using (new SuspendAction(SuspendAction.SuspendActionType.Deserialization))
            {
                foreach (var alias in AliasedArrays.Where(alias => alias != null))
                {
                    var vt = alias._rackTemplate as VRackTemplate;
                    if ((vt != null) && (vt.OutputWiringMode != newmode))
                    {
                        vt.OutputWiringMode = newmode;
                    }
                }
            }
        }

        /// <summary>
        /// The value is read from this instance and from each alias. An alias is set only when the
        /// two differ, so unchanged aliases do not rebuild; null entries and this instance itself
        /// are skipped.
        /// </summary>
        private void UpdateAliasCGNCProperty(PropertyInfo pi)
        {
            using (new SuspendAction(SuspendAction.SuspendActionType.Deserialization))
            {
                foreach (var alias in AliasedArrays.Where(alias => !Equals(alias, this) && alias != null))
                {
                    var pv = pi.GetValue(this, null);
                    var aliasValue = pi.GetValue(alias, null);
                    if (pv != null)
                    {
                        if (!pv.Equals(aliasValue))
                            pi.SetValue(alias, pv, null);
                    }
                    else if (aliasValue != null)
                    {
                        pi.SetValue(alias, null, null);
                    }
                }
            }
        }

        private void SetLowFrequencyMode()
        {
            // SingleModel when the template's bandpass labels include "L1L2", otherwise
            // MultipleModels. Going through the property means circuits rebuild only if the mode
            // actually changes.
            LowFrequencyMode = _rackTemplate.BandpassLabels.Contains("L1L2") ? LowFrequencyModes.SingleModel : LowFrequencyModes.MultipleModels;
        }


        /// <summary>
        /// AssignNewRackTemplate sets the field directly, so the RackTemplate setter's rebuild,
        /// wiring-mode subscription and alias copy do not run here.
        /// </summary>
        private void Instance_TemplateRemoved(IRackTemplate template)
        {
            if (Equals(_rackTemplate, template))
            {
                AssignNewRackTemplate();
            }
            if (Equals(_subTemplate, template))
            {
                // Set on the field, so the SubTemplate setter's tuning-data mark and alias copy
                // are bypassed.
                _subTemplate = new VRack2ChannelTemplate();
            }
            // Raised for every removal, even when neither template matched.
            OnRackTemplatePropertyChanged();
        }

        /// <summary>
        /// In this class AssignNewRackTemplate ignores its argument, so a matched rack template
        /// becomes a fresh VRack2ChannelTemplate unless a subclass overrides it. A matched sub
        /// template does take the new one.
        /// </summary>
        private void Instance_TemplateReplaced(IRackTemplate oldTemplate, IRackTemplate newTemplate)
        {
            if (Equals(_rackTemplate, oldTemplate))
            {
                AssignNewRackTemplate(newTemplate);
            }
            if (Equals(_subTemplate, oldTemplate))
            {
                _subTemplate = newTemplate;
            }
            OnRackTemplatePropertyChanged();
        }

        private void OnRackTemplatePropertyChanged()
        {
            NotifyOfPropertyChange(() => CanBeAmplified);
        }

        /// <summary>
        /// Counts rear-firing items per column by LocationHint.X and reports whether any column
        /// holds two or more. For example, items at columns 0, 0 and 2 give counts [2,0,1], so the
        /// result is true. An X at or beyond ColumnCount would be out of range for the counts
        /// array.
        /// </summary>
        public bool HasGangableRearFiringBoxesInColumn(int col)
        {
            int[] itemsInColumns = new int[ColumnCount];
            foreach (IVenueDevice item in RearFiringSpeakers)
            {
                itemsInColumns[item.LocationHint.X]++;
            }

            return itemsInColumns.Any(c => c > 1);
        }

        /// <summary>
        /// Rebuilds every column from the current modes, which throws away manual merges and splits
        /// and any LAC-group layout.
        /// </summary>
        public void ResetAutomaticCircuiting()
        {
            ReInitializeCircuiting();
        }

        /// <summary>
        /// Only distributed-fill arrays are checked. Others, and any whose product has no generic
        /// speaker entry, count as amplifiable. Otherwise the result is true when at least one of
        /// the rack template's product names is a preset-file key of any band of the generic
        /// speaker.
        /// </summary>
        public bool CanBeGenericAmplified
        {
            get
            {
                if (!IsDistributedFill) return true;
                GetPMNCMInstance();

                var genericSpeaker = _pmNCM.GetGenericSpeakerFromProductName(ProductName);

                if (genericSpeaker == null) return true;

                var allDistinctProductNames = RackTemplate.ProductNames;

                return (from productName in allDistinctProductNames
                        from band in genericSpeaker.Bands
                        select new { productName, band }
                       into result where result.band.PresetFiles.Keys.Contains(result.productName) select result.productName)
                        .Any();
            }
        }

        public bool AreInSameCircuit(int column1, int row1, int column2, int row2)
        {
            // Compares circuit Ids rather than references, after checking both cells against the
            // item grid and the circuit grid, so a grid out of step with the items gives false
            // instead of throwing.
            return IsPositionValid(column1, row1) && 
                   IsPositionValid(column2, row2) &&
                   _circuits.Length > column1 &&
                   _circuits.Length > column2 &&
                   _circuits[column1].Length > row1 &&
                   _circuits[column2].Length > row2 &&
                   _circuits[column1][row1] != null &&
                   _circuits[column2][row2] != null &&
                   _circuits[column1][row1].Id == _circuits[column2][row2].Id;
        }

        /// <summary>
        /// Looks only at rows after slot for the same Id. For example, with Ids [1,1,2], slot 0
        /// gives true and slot 1 gives false, because the second 1 has nothing after it.
        /// </summary>
        public bool SharesLaterCircuitInColumn(int stack, int slot)
        {
            if (!IsPositionValid(stack, slot) ||
                _circuits.Length - 1 < stack ||
                _circuits[stack].Length - 1 < slot ||
                _circuits[stack][slot] == null)
            {
                return false;
            }
            var circuitID = _circuits[stack][slot].Id;
            for (var j = slot + 1; j < GetRowCount(stack); ++j)
            {
                if (_circuits[stack][j].Id == circuitID && j != slot)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// isRightSide is matched against rear-firing membership: true needs both cells
        /// rear-firing, false needs both front-firing, on top of sharing a circuit.
        /// </summary>
        public bool AreInSameCircuitAndOrientation(int stack1, int slot1, int stack2, int slot2, bool isRightSide)
        {
            if (!AreInSameCircuit(stack1, slot1, stack2, slot2))
                return false;

            var item1 = GetItemAtPosition(stack1, slot1);
            var item2 = GetItemAtPosition(stack2, slot2);
            return RearFiringSpeakers.Contains(item1) == isRightSide && RearFiringSpeakers.Contains(item2) == isRightSide;
        }

        /// <summary>
        /// Merges the circuits at row and row2 of one column. Row's circuit absorbs row2's, unless
        /// row2's circuit already covers more than one cell in the column, in which case row2's
        /// absorbs row's. For example, Ids [1,2,3] with row 0 and row2 1 become [1,1,3], and
        /// circuit 2 is disposed; Ids [1,2,2] become [2,2,2].
        /// </summary>
        public void CircuitCellsInColumn(int column, int row, int row2)
        {
            // Make checks to determine if we should add slot1 or slot2 to the circuit
            var index = column;
            int column1, column2;
            column1 = column2 = column;
            var row1 = row;
            var row2Local = row2;
            if (!IsPositionValid(column, row) || !IsPositionValid(column, row2))
                return;

            var slot1Circuit = _circuits[column1][row1];
            var slot2Circuit = _circuits[column2][row2];

            var slot2ID = _circuits[column2][row2].Id;
            // Counts the boxes in the column that already use row2's circuit. Null cells are
            // skipped.
            var numAdjacent = _circuits[column].Count(c => c != null && c.Id == slot2ID);

            if (numAdjacent > 1)
            {
                slot1Circuit = _circuits[column2][row2];
                slot2Circuit = _circuits[column1][row1];
                index = column1;
            }

            var slot2Id = slot2Circuit.Id;
            var slot1CircuitID = slot1Circuit;
            // A merge is not done when the absorbing circuit has an associated bandpass; the whole
            // column is re-circuited automatically instead, which also drops any earlier manual
            // edits in it.
            if (slot1CircuitID.HasAssociatedBandpass)
                ReInitializeCircuiting(column);
            else
                UpdateCircuitAndPropagate(slot1CircuitID, slot2Id, index, row2Local);
        }

        /// <summary>
        /// Splits the circuit shared by slot1 and slot2. A new circuit with the next free Id takes
        /// the cell on the far side of the cut, plus every cell beyond it that had the same Id.
        /// With swapRowsColumns, slot1 and slot2 are read as columns and stack as the row. Like
        /// merging, a circuit with an associated bandpass triggers an automatic rebuild of the
        /// column instead.
        /// </summary>
        public void UnCircuitCellsInColumn(int stack, int slot1, int slot2, bool swapRowsColumns = false)
        {
            int column1, column2;
            if (swapRowsColumns)
            {
                column1 = slot1;
                column2 = slot2;
                slot1 = slot2 = stack;
            }
            else
            {
                column1 = column2 = stack;
            }

            if (!IsPositionValid(column1, slot1) || !IsPositionValid(column2, slot2))
                return;
            var cic = _circuits[column1][slot1];
            if (cic.HasAssociatedBandpass)
            {
                ReInitializeCircuiting(column1);
                return;
            }
            else
            {
                // check for other circuits

                var circuitToCopyId = -1;
                // Finds the last other row in the column that shares the circuit; its side of the
                // cut decides which cells move to the new circuit.
                for (var j = 0; j < GetRowCount(column1); ++j)
                {
                    if (j == slot1 || j == slot2)
                        continue;
                    if (_circuits[column1][j].Id == cic.Id)
                    {
                        circuitToCopyId = j;
                    }
                }

                var slot = slot2;
                var remainingCircuitids = new List<int>();
                if (circuitToCopyId != -1)
                {
                    var circuitToCopyFrom = circuitToCopyId;
                    // Other cells above both slots: the lower slot and every later row with its Id
                    // move. For example, Ids [5,5,5,5] with slots 2 and 3 become [5,5,5,6]; the
                    // new Id is 6 because 5 is the only Id in use.
                    if (circuitToCopyFrom < slot1 &&
                        circuitToCopyFrom < slot2)
                    {
                        slot = (slot1 < slot2) ? slot2 : slot1;

                        var newSid = _circuits[column1][slot].Id;
                        for (var j = slot; j < GetRowCount(column1); ++j)
                        {
                            if (_circuits[column1][j].Id == newSid)
                                remainingCircuitids.Add(j);
                        }
                    }
                    else if (circuitToCopyFrom > slot1 &&
                             circuitToCopyFrom > slot2)
                    {
                        slot = (slot1 > slot2) ? slot2 : slot1;

                        var newSid = _circuits[column1][slot].Id;
                        for (var j = slot; j >= 0; --j)
                        {
                            if (_circuits[column1][j].Id == newSid)
                                remainingCircuitids.Add(j);
                        }
                    }
                }
                // When no other cell shares the circuit, or shared cells lie on both sides, only
                // slot2 moves; for example, [7,7] with slots 0 and 1 becomes [7,8]. The new
                // circuit's key, model and bandpasses come from the moving cell.
                var newCic = CreateCircuit(GetNextAvailableCircuitId(_circuits),
                                           GetKeyAtPosition(column1, slot),
                                           GNCSpeakerModels[column1][slot],
                                           BandpassFactory.Make(GNCSpeakerModels[column1][slot], SubMode, LowFrequencyMode, SmallboxMode, VTX_V20Mode));
                _circuits[column1][slot] = newCic;

                foreach (var i in remainingCircuitids)
                {
                    _circuits[column1][i] = newCic;
                }
            }

            // Clears only this column's LAC EQ data and raises the change notification.
            ToggleCircuitingChangedFlag(column1);
        }

        /// <summary>
        /// Counts the other cells in the column with the same model and the same rear-firing state,
        /// not counting the cell itself. It returns 0 when the cell has no model or is Empty, or
        /// when the cell's own state differs from isRearFiring. For example, models [A,A,B,A] with
        /// only row 3 rear-firing, slot 0 and false give 1.
        /// </summary>
        public int NumSameSpeakerModelAndOrientation(int stack, int slot, bool isRearFiring)
        {
            var count = 0;
            var model = GNCSpeakerModels[stack][slot];
            if (model == null || model == SpeakerModels.Empty) return 0;
            var item = GetItemAtPosition(stack, slot);
            if (RearFiringSpeakers.Contains(item) != isRearFiring) return 0;

            for (var i = 0; i < GetRowCount(stack); ++i)
            {
                if (i != slot && model == GNCSpeakerModels[stack][i])
                {
                    var speakerAbove = GetItemAtPosition(stack, i);
                    if (RearFiringSpeakers.Contains(speakerAbove) == isRearFiring)
                        ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// Excludes the cell itself; for example, [A,A,A] at slot 1 gives 2. A null model counts
        /// the column's other null cells.
        /// </summary>
        public int NumSameSpeakerModel(int stack, int slot)
        {
            var count = 0;
            var model = GNCSpeakerModels[stack][slot];
            for (var i = 0; i < GetRowCount(stack); ++i)
            {
                if (i != slot && model == GNCSpeakerModels[stack][i])
                    ++count;
            }
            return count;
        }

        public bool IsSameSpeaker(SpeakerModel speaker, int stack, int slot)
        {
            return speaker == GNCSpeakerModels[stack][slot];
        }

        /// <summary>
        /// Counts cells, including the given one, because GetCircuitsInColumn lists a circuit once
        /// per cell; for example, Ids [3,3,4] at slot 0 give 2.
        /// </summary>
        public int NumSpeakersOnSameCircuitInColumn(int stack, int slot)
        {
            var positionCircuit = GetCircuitAtPosition(stack, slot);
            if (positionCircuit == null)
                return 0;
            var speakers = GetCircuitsInColumn(stack).FindAll(c => c.Id == positionCircuit.Id);
            return speakers.Count;
        }

        public string ProductName
        {
            get
            {
                // Taken from the first item only; when the collection is empty or that item is not
                // a device, an empty name comes back.
                if (Collection.Count > 0)
                {
                    var temp = Collection[0] as IVenueDevice;
                    if (temp != null)
                        return temp.ProductInfo.ProductName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Counts matching cells, including the given one, that share the circuit and have the
        /// requested rear-firing state. It returns 0 when the column has more rows than circuit
        /// slots, so a grid out of step is not indexed past its end.
        /// </summary>
        public int NumSpeakersOnSameCircuitAndOrientation(int stack, int slot, bool isRearFiring)
        {
            var positionCircuit = GetCircuitAtPosition(stack, slot);
            if (positionCircuit == null)
                return 0;

            var count = 0;
            var rows = GetRowCount(stack);
            if (rows > Circuits[stack].Length)
                return 0;
            for (var j = 0; j < GetRowCount(stack); ++j)
            {
                var cic = Circuits[stack][j];
                if (cic != null && cic.Id == positionCircuit.Id)
                {
                    var item = GetItemAtPosition(stack, j);
                    if (RearFiringSpeakers.Contains(item) == isRearFiring)
                        ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// One entry per occupied cell, so shared circuits repeat; the counting methods above rely
        /// on this.
        /// </summary>
        public List<ICircuit> GetCircuitsInColumn(int stack)
        {
            var circuits = new List<ICircuit>();
            for (var j = 0; j < GetRowCount(stack); ++j)
            {
                if (Circuits[stack].Length > j && Circuits[stack][j] != null)
                    circuits.Add(Circuits[stack][j]);
            }
            return circuits;
        }

        /// <summary>
        /// The models must be the same object or equal by ==. Then isRightSide true needs both
        /// cells rear-firing and false needs both front-firing; any mix gives false.
        /// </summary>
        public bool AreCompatibleSpeakers(int stack1, int slot1, int stack2, int slot2, bool isRightSide)
        {
            if (slot1 >= GNCSpeakerModels[stack1].Length || slot2 >= GNCSpeakerModels[stack2].Length)
                return false;
            var modelOne = GNCSpeakerModels[stack1][slot1];
            var modelTwo = GNCSpeakerModels[stack2][slot2];
            if (modelOne == modelTwo)
            {
                var item1 = GetItemAtPosition(stack1, slot1);
                var item2 = GetItemAtPosition(stack2, slot2);
                if ((isRightSide && RearFiringSpeakers.Contains(item1)) &&
                    (RearFiringSpeakers.Contains(item2)))
                        return true;

                if ((!isRightSide && !RearFiringSpeakers.Contains(item1)) &&
                    (!RearFiringSpeakers.Contains(item2)))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// current is read before the loop, so the circuit that sat at [column][row] can be
        /// disposed once no cell anywhere still uses its Id.
        /// </summary>
        private void UpdateCircuitAndPropagate(SpeakerCircuit newCircuit, int previousCircuitId, int column, int row)
        {
            var current = _circuits[column][row];
            for (var j = 0; j < GetRowCount(column); ++j)
            {
                if (_circuits[column][j] != null && _circuits[column][j].Id == previousCircuitId)
                {
                    _circuits[column][j] = newCircuit;
                }
            }

            DisposeCircuitIfUnused(current);
            ToggleCircuitingChangedFlag(column);
        }

        /// <summary>
        /// Copies the Id layout of model's column stack into this array's column
        /// AliasedColumn(stack), worked out with model's own ColumnCount and IsStackedOnEnd. With 3
        /// columns and not stacked on end, stack 0 maps to column 2. Circuits with matching Ids in
        /// other columns are reused; otherwise circuits are made from this cell's model.
        /// </summary>
        public void SyncCircuitsInColumnWithOtherModel(CircuitableGriddedNodeCollection model, int stack)
        {
            var otherCircuits = model._circuits[stack];

            var column = model.AliasedColumn(stack);
            var oldCircuitIds = new List<int>(_circuits[column].Select(c => c.Id));
            // Clearing first disposes this column's old circuits and resets their LAC data, so
            // FindCircuit below only finds circuits in other columns.
            ClearCircuits(column);
            for (var j = 0; j < otherCircuits.Length; ++j)
            {
                var ckt = FindCircuit(otherCircuits[j].Id) as SpeakerCircuit;
                if (ckt == null)
                    ckt = CreateCircuit(otherCircuits[j].Id,
                        GetKeyAtPosition(column, j),
                        GNCSpeakerModels[column][j],
                        BandpassFactory.Make(GNCSpeakerModels[column][j], SubMode, LowFrequencyMode, SmallboxMode, VTX_V20Mode));
                
                _circuits[column][j] = ckt;
            }

            var newCircuitIds = new List<int>(_circuits[column].Select(c => c.Id));
            // Ids present before but missing now are passed to DisposeCircuitIfUnused, which
            // disposes a circuit found elsewhere only if no cell still carries its Id.
            var difs = oldCircuitIds.Where(c => !newCircuitIds.Contains(c));
            var circuitIds = difs as int[] ?? difs.ToArray();
            if (circuitIds.Count() != 0)
            {
                foreach (var id in circuitIds)
                {
                    DisposeCircuitIfUnused(FindCircuit(id));
                }
            }
            ToggleCircuitingChangedFlag(stack);
        }

        protected void RefreshCircuitNumbering()
        {
            // Renumbers the distinct circuits to 1..n in GetCircuits order. A circuit already
            // holding the target Id gets a temporary Id first. For example, circuits in order
            // [3,1] become [1,2]: circuit 1 is moved aside, 3 becomes 1, then the moved one
            // becomes 2.
            for (var i = 0; i < GetCircuits().Count(); i++)
            {
                var circuit = GetCircuits()[i] as SpeakerCircuit;
                TelnetLog.Assert(circuit != null);
                if (circuit.Id != i + 1)
                {
                    var foundCircuit = GetCircuitById(i + 1) as SpeakerCircuit;
                    if (foundCircuit != null)
                    {
                        foundCircuit.Id = 192 + i; // some unused number
                    }
                    circuit.Id = i + 1;
                }
            }
        }

        /// <summary>
        /// Use is judged by Id across every column, not by reference, so a different object
        /// carrying the same Id also keeps the circuit alive.
        /// </summary>
        private void DisposeCircuitIfUnused(ICircuit circuit)
        {
            if (circuit == null) return;

            for (var i = 0; i < ColumnCount; ++i)
            {
                for (var j = 0; j < GetRowCount(i); ++j)
                {
                    var c = _circuits[i][j];
                    if (c != null && c.Id == circuit.Id)
                        return;
                }
            }
            circuit.Dispose();
        }

        /// <summary>
        /// Re-links bandpasses recorded by CopyCircuitInfo. For each copy with an association, the
        /// bandpass is found by circuit Id and index here. The partner node is found by the copy's
        /// circuit Id used as a node address, and the partner bandpass comes from that node's
        /// parent. Missing pieces, or bandpasses that are already linked, are skipped.
        /// </summary>
        public void ReInitializeBandpassAssociations()
        {
            if (CopiedCircuitInfo == null)
                return;

            foreach (var bpCopy in CopiedCircuitInfo)
            {
                var cic = GetCircuitById(bpCopy.CircuitId);
                if (bpCopy.HasAssociation)
                {
                    IBandpass bp = null;
                    if (cic != null)
                    {
                        bp = cic.GetBandpass(bpCopy.Index);
                    }
                    if (bp == null || bp.IsAssociated) continue;

                    var associatedNode = NodeCollectionManager.Instance.GetNodeByAddress((ushort)bpCopy.AssociatedCircuitId);
                    if (associatedNode == null) continue;

                    var hb = associatedNode.Parent as global::Storage.Interfaces.IHaveBandpass;
                    if (hb == null) continue;

                    var bandpass = hb.GetBandpass(associatedNode, bpCopy.AssociatedBandpassIndex);
                    // Links are set on both sides: this circuit's bandpass to the partner, and the
                    // partner's AssociatedBandpass back to this one.
                    cic.Associate(bpCopy.Index, bandpass);
                    bandpass.AssociatedBandpass = cic.GetBandpass(bpCopy.Index);
                }
            }
        }

        /// <summary>
        /// Returns the first column found, scanning columns left to right, or -1 when no cell has
        /// the Id.
        /// </summary>
        public int GetCircuitColumn(int circuitId)
        {
            for (var i = 0; i < ColumnCount; ++i)
            {
                for (var j = 0; j < GetRowCount(i); ++j)
                {
                    var ckt = _circuits[i][j];
                    if (ckt != null && circuitId == ckt.Id)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Columns are visited right to left for left-side or stacked-on-end arrays, otherwise left
        /// to right, with rows top first. This order is what RefreshCircuitNumbering renumbers by
        /// and what XML writes circuits in. Rows beyond a column's circuit array are skipped, and
        /// Distinct drops repeated references.
        /// </summary>
        public virtual List<ICircuit> GetCircuits()
        {
            var circuits = new List<ICircuit>();
            var index = GetStartColumnForLoop();
            while (CompareForEndLoop(index))
            {
                for (var j = 0; j < GetRowCount(index); ++j)
                {
                    if (j >= _circuits[index].Length)
                        continue;
                    var cic = _circuits[index][j];
                    if (cic != null)
                        circuits.Add(cic);
                }
                ModifyColumnIterator(ref index);
            }

            return circuits.Distinct().ToList();
        }

        /// <summary>
        /// With IsMirrored false this returns GetCircuits with each AmplifierSide set to None. The
        /// mirrored path walks each column from the middle outwards: an odd column's middle circuit
        /// comes first with side None. Each later pair is one entry with Both when it is the same
        /// circuit, or two entries, Right for the higher row and Left for the lower.
        /// </summary>
        public List<ICircuit> GetCircuitsSortedInsideToOutside()
        {
            var circuits = new List<ICircuit>();
            if (!IsMirrored)
            {
                var tempC = GetCircuits();
                // AmplifierSide is written on the shared circuit objects themselves, so it stays
                // set after this call returns.
                tempC.ForEach(c => { ((ISpeakerCircuit)c).AmplifierSide = HouseOrientation.None; });
                return tempC;
            }
            for (var i = 0; i < ColumnCount; ++i)
            {
                int rows = GetRowCount(i), middle = rows / 2;
                var isOdd = (rows % 2 != 0);
                // For 4 rows, middle is 2 and the pairs visited are rows (2,1) and then (3,0).
                int count = middle - 1, count2 = isOdd ? middle + 1 : middle;

                if (isOdd)
                {
                    var cic = _circuits[i][middle];
                    if (cic != null)
                    {
                        cic.AmplifierSide = HouseOrientation.None;
                        circuits.Add(cic);
                    }
                    rows--;
                }
                while (rows > 0)
                {
                    var c1 = _circuits[i][count2++];
                    var c2 = _circuits[i][count--];
                    var notAliased = (c1 == c2);
                    if (c1 != null && c2 != null)
                    {
                        c1.AmplifierSide = notAliased ? HouseOrientation.Both : HouseOrientation.Right;
                        c2.AmplifierSide = notAliased ? HouseOrientation.Both : HouseOrientation.Left;
                        circuits.Add(c1);
                        if (!notAliased)
                            circuits.Add(c2);
                    }
                    rows -= 2;
                }
            }
            return circuits.Distinct().ToList();
        }

        /// <summary>
        /// Snapshots each bandpass's circuit Id, index, type name and GUID, plus the partner's
        /// index, circuit Id and container path when linked. Shared circuits are visited once per
        /// cell, so Contains filters repeats by BandpassCopy's equality.
        /// </summary>
        public void CopyCircuitInfo()
        {
            var copiedCircuitInfo = new List<BandpassCopy>();
            foreach (var circuitArray in _circuits)
            {
                foreach (var circuit in circuitArray)
                {
                    if (circuit == null)
                        continue;
                    foreach (var bandpass in circuit.Bandpasses)
                    {
                        BandpassCopy bc;
                        var sb = bandpass as SpeakerBandpass;
                        var guid = sb != null ? sb.GuidId : Guid.Empty;

                        if (bandpass.IsAssociated)
                        {
                            bc = new BandpassCopy(bandpass.CircuitId,
                                                  bandpass.Index,
                                                  bandpass.Type.ToString(),
                                                  bandpass.AssociatedBandpass.Index,
                                                  bandpass.AssociatedBandpass.CircuitId,
                                                  bandpass.AssociatedBandpass.ParentContainer.Path, guid);
                        }
                        else
                        {
                            bc = new BandpassCopy(bandpass.CircuitId, bandpass.Index, bandpass.Type.ToString(), guid);
                        }
                        if (!copiedCircuitInfo.Contains(bc))
                            copiedCircuitInfo.Add(bc);
                    }
                }
            }
            CopiedCircuitInfo = copiedCircuitInfo;
        }

        /// <summary>
        /// Unknown circuit or bandpass Ids are ignored without error.
        /// </summary>
        public void ChangeBandpassSelection(int circuitId, int bandpassId, bool select)
        {
            var circuit = GetCircuitById(circuitId);
            if (circuit == null) return;

            var bandpass = circuit.GetBandpass(bandpassId);
            if (bandpass == null) return;

            if (select)
            {
                bandpass.Select();
            }
            else
            {
                bandpass.Unselect();
            }
        }

        public void ChangeCircuitSelection(int circuitId, bool select)
        {
            var circuit = GetCircuitById(circuitId);
            if (circuit == null)
            {
                return;
            }

            if (select)
            {
                circuit.Select();
            }
            else
            {
                circuit.Unselect();
            }
        }

        /// <summary>
        /// Returns null for cells outside the item grid or beyond the column's circuit array.
        /// </summary>
        public ICircuit GetCircuitAtPosition(int column, int row)
        {
            if (IsPositionValid(column, row) && row < _circuits[column].Length)
            {
                return _circuits[column][row];
            }
            return null;
        }

        /// <summary>
        /// Finds the cell holding the key in the base item grid and returns the circuit at the same
        /// [i][j], which relies on both grids having the same shape.
        /// </summary>
        public ICircuit TryGetDeviceCircuit(IVenueElementKey key)
        {
            if (key == null) return null;

            for (var i = 0; i < _venueElementColumns.Length; ++i)
            {
                for (var j = 0; j < _venueElementColumns[i].Length; ++j)
                {
                    var current = _venueElementColumns[i][j].Key;
                    if (current != null && current.Equals(key))
                        return _circuits[i][j];
                }
            }

            return null;
        }

        /// <summary>
        /// Maps a column to its mirror on the opposite side; for example, with 4 columns, 0 maps to
        /// 3 and 1 maps to 2. Stacked-on-end arrays keep the index.
        /// </summary>
        public int AliasedColumn(int column)
        {
            return IsStackedOnEnd ? column : ColumnCount - column - 1;
        }

        public ICircuit GetCircuitById(int id)
        {
            return GetCircuitById(_circuits, id);
        }

        protected static ICircuit GetCircuitById(ICircuit[][] circuits, int id)
        {
            if (circuits == null)
                return null;

            // Returns the first match in column order; a null grid gives null.
            return circuits.SelectMany(t => t.Where(circuit => circuit != null && circuit.Id == id)).FirstOrDefault();
        }

        /// <summary>
        /// Does nothing under a CheckLicense suspension or for an out-of-range column. It clears
        /// the column, resizes it to the current row count, and replaces its ColumnLACData, which
        /// drops that column's LAC bytes, unlike ClearCircuits. Under a Constructor suspension it
        /// stops there and leaves the column empty.
        /// </summary>
        public virtual void ReInitializeCircuiting(int column)
        {
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.CheckLicense))
                return;

            // force any negative column values and columns outside the range to do nothing
            if (column < 0 || column >= ColumnCount)
                return;

            ClearCircuits(column);
            _circuits[column] = new SpeakerCircuit[GetRowCount(column)];
            _lacColumns[column] = new ColumnLACData(this, column);
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Constructor))
                return;

            if (GNCSpeakerModels[column] != null)
            {
                // New Ids come from GetNextAvailableCircuitId over the whole grid, so other
                // columns keep their Ids and this column fills the gaps.
                TraverseCircuitGroups(column, GNCSpeakerModels[column], SetCircuitGroup);
                ToggleCircuitingChangedFlag(column);
            }

        }

        /// <summary>
        /// Resizes every column and its LAC entry, keeping LAC bytes, then circuits all columns in
        /// side order, which decides which column gets the lower Ids. For example, two 2-box
        /// columns in TwoBox mode on a right-side array get Ids 1 and 2 left to right; on a
        /// left-side array they get them right to left.
        /// </summary>
        public void ReInitializeCircuiting()
        {
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.CheckLicense))
                return;

            ReInitializeSizing();
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Constructor))
                return;

            if (GNCSpeakerModels != null)
            {
                TraverseCircuitGroups(GNCSpeakerModels, SetCircuitGroup);
                ToggleCircuitingChangedFlag();
            }
        }

        private void ReInitializeSizing()
        {
            // The old LAC entries are kept aside so each column's LAC bytes carry over by index;
            // if the column count changed, bytes follow the index, not the column's content.
            var tempLacColumns = _lacColumns;
            var tempLacData = new LACDataHelper[ColumnCount];

            var index = GetStartColumnForLoop();
            while (CompareForEndLoop(index))
            {
                tempLacData[index] = new LACDataHelper(null);
                ModifyColumnIterator(ref index);
            }


            // Runs before the arrays are replaced, so the old circuits are disposed and their LAC
            // data reset instead of being dropped silently.
            ClearCircuits();

            _circuits = new SpeakerCircuit[ColumnCount][];
            index = GetStartColumnForLoop();
            while (CompareForEndLoop(index))
            {
                _circuits[index] = new SpeakerCircuit[GetRowCount(index)];
                ModifyColumnIterator(ref index);
            }

            _lacColumns = new ColumnLACData[ColumnCount];
            index = GetStartColumnForLoop();
            while (CompareForEndLoop(index))
            {
                _lacColumns[index] = new ColumnLACData(this, index);
                if (tempLacColumns[index] != null && tempLacColumns[index].LACData != null)
                {
                    _lacColumns[index].LACData = tempLacColumns[index].LACData;
                }
                ModifyColumnIterator(ref index);
            }
        }

        private bool FromRightToLeft()
        {
            // Left-side and stacked-on-end arrays walk columns from last to first; everything else
            // walks first to last.
            return (IsLeftSide || IsStackedOnEnd);

        }

        /// <summary>
        /// These three helpers act as a loop's start, condition and step; for example, 3 columns
        /// walked right to left visit 2, 1 and 0.
        /// </summary>
        private int GetStartColumnForLoop()
        {
            return FromRightToLeft() ? ColumnCount - 1 : 0;
        }

        private bool CompareForEndLoop(int i)
        {
            return FromRightToLeft() ? i >= 0 : i < ColumnCount;
        }

        private void ModifyColumnIterator(ref int i)
        {
            i = FromRightToLeft() ? --i : ++i;
        }

        /// <summary>
        /// Splits the column into maximal runs of the same model, skipping null cells. For example,
        /// [A,A,null,B,A] gives runs A at rows 0-1, B at row 3 and A at row 4; the two A runs are
        /// circuited separately. Each run's SortedList holds exactly one model.
        /// </summary>
        private void TraverseCircuitGroups(int column, SpeakerModel[] speakers, CircuitGroupDelegate circuitGroup)
        {
            var sortedSpeakerGroups = new List<SortedList<SpeakerModel, List<System.Drawing.Point>>>();
            var row = 0;
            while (row < speakers.Length)
            {
                var sortedModelList = new SortedList<SpeakerModel, List<Point>>();
                var sortedPointList = new List<Point>();
                if (speakers[row] == null)
                {
                    ++row;
                    continue;
                }
                var j = row;
                while (row < speakers.Length && speakers[j] == speakers[row])
                {
                    sortedPointList.Add(new Point(column, row));
                    ++row;
                }
                sortedModelList.Add(speakers[j], sortedPointList);
                sortedSpeakerGroups.Add(sortedModelList);
            }

            foreach (var grp in sortedSpeakerGroups)
            {
                // The run's model picks the mode: subs use SubwooferCircuitMode, everything else
                // TopBoxCircuitMode.
                var mode = grp.Keys[0].IsSub ? SubwooferCircuitMode : TopBoxCircuitMode;
                var speakersPerCircuit = LookupSpeakersPerCircuit(mode);

                // Custom top-box mode forces one box per circuit for every run, subs included, and
                // so does a powered model anywhere in the array.
                if (TopBoxCircuitMode == BasicCircuitModes.Custom)
                    speakersPerCircuit = 1;
                //below we want all subs and fulls to be Blur connector and "None" Presets
                if (HasPoweredSpeakers)
                    speakersPerCircuit = 1; 

                circuitGroup(speakersPerCircuit, grp.Values[0], grp.Keys[0]);
            }
        }

        /// <summary>
        /// Scans the whole array, not just the current run, and is recomputed for each run.
        /// </summary>
        private bool HasPoweredSpeakers
        {
            get
            {
                var allModels = SpeakerArrayHelpers.GetAllModels((GriddedNodeCollection)this);
                return allModels.Any(m => m.IsPowered);
            }
        }

        /// <summary>
        /// Maps OneBox to 1, TwoBox to 2 and ThreeBox to 3; every other mode, Custom included, maps
        /// to 1.
        /// </summary>
        private int LookupSpeakersPerCircuit(BasicCircuitModes mode)
        {
            int speakersPerCircuit;
            switch (mode)
            {
                case BasicCircuitModes.OneBox:
                    speakersPerCircuit = 1;
                    break;
                case BasicCircuitModes.TwoBox:
                    speakersPerCircuit = 2;
                    break;
                case BasicCircuitModes.ThreeBox:
                    speakersPerCircuit = 3;
                    break;
                default:
                    speakersPerCircuit = 1;
                    break;
            }
            return speakersPerCircuit;
        }

        /// <summary>
        /// Virtual so derived containers can change which columns are walked; a null model grid
        /// does nothing.
        /// </summary>
        protected virtual void TraverseCircuitGroups(SpeakerModel[][] speakers, CircuitGroupDelegate circuitGroup)
        {
            if (speakers == null)
                return;

            var index = GetStartColumnForLoop();
            while (CompareForEndLoop(index))
            {
                TraverseCircuitGroups(index, speakers[index], circuitGroup);
                ModifyColumnIterator(ref index);
            }
        }

        public void ClearCircuits()
        {
            if (_circuits == null)
                return;

            // Walks columns in index order, independent of side.
            for (ushort i = 0; i < _circuits.Length; ++i)
            {
                ClearCircuits(i);
            }
        }

        /// <summary>
        /// For each occupied cell, resets its LAC data (skipped during a buffer merge), disposes
        /// the circuit and nulls the cell, so a circuit spanning several cells gets Dispose once
        /// per cell. The column's ColumnLACData is then replaced, carrying over its LAC bytes.
        /// </summary>
        public void ClearCircuits(int column)
        {
            if (_circuits == null || column < 0 || column >= _circuits.Length)
                return;

            for (ushort j = 0; j < _circuits[column].Length; ++j)
            {
                var circuit = _circuits[column][j];
                if (circuit != null)
                {
                    if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.DuringBufferMerge))
                    {
                        _lacColumns[column].LACHelper.ResetLACData(circuit, j);
                    }
                    circuit.Dispose();
                    _circuits[column][j] = null;
                }
            }

            if (_lacColumns.Length > column)
            {
                var circuitBuffers = _lacColumns[column].LACData;
                _lacColumns[column].Dispose();
                _lacColumns[column] = new ColumnLACData(this, column) { LACData = circuitBuffers };
            }
        }

        /// <summary>
        /// In sequential layout, each group size takes that many consecutive cells into one new
        /// circuit. For example, groups [2,2,1] on five cells of an empty grid give Ids 1,1,2,2,3.
        /// The mirrored layout instead fills outward from the middle in pairs.
        /// </summary>
        protected void SetCircuitGroup(int speakersPerCircuit, List<System.Drawing.Point> speakerPositions, SpeakerModel speaker)
        {
            var circuitGroupings = GetCircuitGroupParams(speakersPerCircuit, speakerPositions, speaker);
            var index = 0;
            var middle = 0;
            var iterateUp = 0;
            var iterateDown = 0;
            if (IsMirrored)
            {
                var isOdd = (speakerPositions.Count % 2 != 0);
                if (speakerPositions.Count > 0)
                {
                    middle = speakerPositions.Count / 2;
                    iterateDown = middle - 1;
                    iterateUp = isOdd ? middle + 1 : middle;
                }
                // An odd mirrored count moves the last group (the single) to the front, so the
                // middle box is handled first.
                if (isOdd)
                {
                    circuitGroupings.Insert(0, circuitGroupings[circuitGroupings.Count - 1]);
                    circuitGroupings.RemoveAt(circuitGroupings.Count - 1);
                }
            }

            foreach (var count in circuitGroupings)
            {
                // Computed before the group is placed. AddCircuitToPosition creates the circuit on
                // the group's first cell and finds it by this Id for the rest, so all of them
                // share one object.
                var nextCircuitId = GetNextAvailableCircuitId(_circuits);
                for (var i = 0; i < count; ++i)
                {
                    // A grouping made only of 1s is placed sequentially even when mirrored.
                    if (!IsMirrored || circuitGroupings.All(c => c == 1))
                    {
                        AddCircuitToPosition(speakerPositions[index].X, speakerPositions[index].Y, nextCircuitId, speaker,
                                             BandpassFactory.Make(speaker, SubMode, LowFrequencyMode, SmallboxMode, VTX_V20Mode));
                        ++index;
                    }
                    else
                    {
                        // first circuit in odd numbered LCR is "front fill"
                        if ((speakerPositions.Count % 2 != 0) && (index == 0))
                        {
                            AddCircuitToPosition(speakerPositions[middle].X, speakerPositions[middle].Y, nextCircuitId, speaker,
                                BandpassFactory.Make(speaker, SubMode, LowFrequencyMode, SmallboxMode, VTX_V20Mode));
                            // A group of three at the middle also takes both neighbours, and the
                            // outward cursors and the group counter skip past them.
                            if (count == 3)
                            {
                                AddCircuitToPosition(speakerPositions[middle + 1].X, speakerPositions[middle + 1].Y, nextCircuitId, speaker,
                                BandpassFactory.Make(speaker, SubMode, LowFrequencyMode, SmallboxMode, VTX_V20Mode));
                                AddCircuitToPosition(speakerPositions[middle - 1].X, speakerPositions[middle - 1].Y, nextCircuitId, speaker,
                                BandpassFactory.Make(speaker, SubMode, LowFrequencyMode, SmallboxMode, VTX_V20Mode));
                                ++iterateUp;
                                --iterateDown;
                                i += 2;
                            }
                        }
                        else
                        {
                            // One cell above and one below the middle share the circuit, and both
                            // cursors move one step outward.
                            AddCircuitToPosition(speakerPositions[iterateUp].X, speakerPositions[iterateUp].Y, nextCircuitId, speaker,
                                                 BandpassFactory.Make(speaker, SubMode, LowFrequencyMode, SmallboxMode, VTX_V20Mode));
                            AddCircuitToPosition(speakerPositions[iterateDown].X, speakerPositions[iterateDown].Y, nextCircuitId, speaker,
                                                 BandpassFactory.Make(speaker, SubMode, LowFrequencyMode, SmallboxMode, VTX_V20Mode));
                            ++iterateUp;
                            --iterateDown;
                            ++i;
                            ++index;
                        }
                        ++index;
                    }
                }
            }
        }

        /// <summary>
        /// PhysicsCircuiting supplies the group sizes. When mirrored, any size above 2 makes the
        /// whole grouping pairs plus one single for odd counts; for example, 5 boxes give [2,2,1].
        /// The cardioid rule can then replace it with all 1s.
        /// </summary>
        protected List<int> GetCircuitGroupParams(int speakersPerCircuit, List<Point> speakerPositions, SpeakerModel speaker)
        {

            var pc = new PhysicsCircuiting.PhysicsCircuiting();
            var modelGroupings = pc.FindCircuiting(speakersPerCircuit, speakerPositions.Count);
            if (IsMirrored)
            {
                if (modelGroupings.Any(c => c > 2))
                {
                    modelGroupings = new List<int>(Enumerable.Repeat(2, speakerPositions.Count / 2));
                    if (speakerPositions.Count % 2 == 1)
                    {
                        modelGroupings.Add(1);
                    }
                }
            }
            GetCardioidCircuiting(speakerPositions, speaker, modelGroupings);
            return modelGroupings;
        }

        /// <summary>
        /// Modifies the modelsPerCircuit list to reflect circuits containing multiple linked models
        /// In the event the models are rear firing cardioids.
        /// </summary>
        protected void GetCardioidCircuiting(List<Point> speakerPositions, SpeakerModel speaker, List<int> modelsPerCircuit)
        {
            // Applies only to subs. One rear-firing box anywhere in the run's column, not just in
            // the run, gives each box its own circuit; for example, 4 subs become [1,1,1,1].
            if (!speaker.IsSub) return;

            if (NumRearFiringBoxesInColumn(speakerPositions[0].X) > 0)
            {
                modelsPerCircuit.Clear();
                for (var i = 0; i < speakerPositions.Count; ++i)
                    modelsPerCircuit.Add(1);
            }
        }

        /// <summary>
        /// Virtual; this version ignores its argument and always makes a fresh
        /// VRack2ChannelTemplate.
        /// </summary>
        protected virtual void AssignNewRackTemplate(IRackTemplate newRackTemplate = null)
        {
            _rackTemplate = new VRack2ChannelTemplate();
        }

        private int NumRearFiringBoxesInColumn(int column)
        {
            return RearFiringSpeakers.Count(b => b.LocationHint.X == column);
        }
        

        /// <summary>
        /// Returns the first gap above the smallest used Id, else the largest plus one. Used
        /// {1,2,4} gives 3; {3,4} gives 5, so gaps below the minimum are not reused. Repeats from
        /// shared cells differ by 0 and do not count as gaps. An empty grid gives 1 and a null grid
        /// gives -1.
        /// </summary>
        protected static int GetNextAvailableCircuitId(ICircuit[][] circuits)
        {
            if (circuits == null)
                return -1;

            var idsInUse = new List<int>();
            foreach (var circuitArray in circuits)
            {
                foreach (var circuit in circuitArray.Where(circuit => circuit != null))
                {
                    idsInUse.Add(circuit.Id);
                }
            }
            if (idsInUse.Count == 0)
                return 1;
            idsInUse.Sort();
            var prev = idsInUse[0];
            for (var i = 1; i < idsInUse.Count; ++i)
            {
                if ((idsInUse[i] - prev) > 1)
                    return prev + 1;
                prev = idsInUse[i];
            }
            return prev + 1;
        }

        protected void AddCircuitToPosition(int column, int row, int circuitId, SpeakerModel speaker, List<string> bandpassLabels)
        {
            // Reuses any circuit with this Id anywhere in the grid, even in another column; in
            // that case bandpassLabels and this cell's key are not used.
            var ckt = GetCircuitById(_circuits, circuitId) as SpeakerCircuit;
            if (ckt == null)
            {
                var key = GetKeyAtPosition(column, row);
                ckt = CreateCircuit(circuitId, key, speaker, bandpassLabels);
            }
            _circuits[column][row] = ckt;
        }

        /// <summary>
        /// Gives a 1-based position counted across columns in side order. Columns whose row 0 is
        /// empty add nothing. For example, a right-side array with column heights [3,2] puts column
        /// 1, row 0 at 1+3+0 = 4. It returns -1 when the row is beyond the column.
        /// </summary>
        public int GetSpeakerPosition(int column, int row)
        {
            var position = 1;
            var sosContainer = this as StackableSpeakerContainer;
            // Stacked on end reverses the count only for a StackableSpeakerContainer; for other
            // types only the left side does.
            if (IsLeftSide || (sosContainer != null && IsStackedOnEnd))
            {
                for (var c = (ColumnCount - 1); c > -1; c--)
                {
                    if (c == column)
                    {
                        if ((row < GetRowCount(c)))
                        {
                            return (position + row);
                        }
                    }
                    else
                    {
                        if (GetItemAtPosition(c, 0) != null)
                        {
                            position += GetRowCount(c);
                        }
                    }
                }
            }
            else
            {
                for (var i = 0; i < ColumnCount; ++i)
                {
                    if (i == column)
                    {
                        if (row < GetRowCount(i))
                        {
                            return (position + row);
                        }
                    }
                    else
                    {
                        if (GetItemAtPosition(i, 0) != null)
                        {
                            position += GetRowCount(i);
                        }
                    }
                }
            }
            return -1;
        }

        protected SpeakerCircuit CreateCircuit(int circuitId, IVenueElementKey speakerKey, SpeakerModel speaker, List<string> bandpassLabels)
        {
            // The circuit gets this container and the association callbacks, so link changes on
            // its bandpasses can reach BandpassAssociated and BandpassUnassociated.
            return new SpeakerCircuit(this, circuitId, speaker,
                                      speakerKey, bandpassLabels.ToArray(),
                                      BandpassAssociated, BandpassUnassociated);
        }


        /// <summary>
        /// Clears every column, not just the given one, then gives each group one new circuit on
        /// its listed rows, which are 1-based. For example, [(A,[1,2]),(B,[3])] puts Id 1 on rows
        /// 0-1 and Id 2 on row 2.
        /// </summary>
        public void SetupAllCircuits(int column, List<Tuple<SpeakerModel, List<int>>> lacGroups)
        {
            ClearCircuits();
            foreach (var lacGroup in lacGroups)
            {
                var model = lacGroup.Item1;
                var usedBandPasses = BandpassFactory.Make(model, SubMode, LowFrequencyMode, SmallboxMode, VTX_V20Mode);
                var nextCircuitId = GetNextAvailableCircuitId(_circuits);
                foreach (var spot in lacGroup.Item2)
                {
                    AddCircuitToPosition(column, spot - 1, nextCircuitId, model, usedBandPasses);
                }
            }
            // The field is set directly, so the setter's rebuild and alias copy are skipped and
            // the custom layout stays in place.
            _topBoxCircuitMode = BasicCircuitModes.Custom;
        }

        [Browsable(false)]
        public Cardioid Cardioid
        {
            get
            {
                if (RearFiringSpeakers.Count == 0)
                {
                    return Cardioid.None;
                }
                var cardiods = new List<Cardioid>();
                foreach (var device in RearFiringSpeakers)
                {
                    if ((device.LocationHint.X - 1) % 3 == 0)
                        cardiods.Add(Cardioid.C1);
                    else if ((device.LocationHint.Y - 2) % 3 == 0)
                        cardiods.Add(Cardioid.C2);
                    else if ((device.LocationHint.Y - 1) % 3 == 0)
                        cardiods.Add(Cardioid.C3);
                    else
                        cardiods.Add(Cardioid.None);
                }
                var numUniqueCardoids = cardiods.Distinct().Count();
                if (AllVenueDevices.Count < 3)
                    return Cardioid.C3;
                if (numUniqueCardoids == 1 && cardiods[0] != Cardioid.None)
                    return cardiods[0];
                return Cardioid.C3;
            }
        }

        protected override void RaiseColumnInsertedEvent(int index, ushort rows)
        {
            // Circuit and LAC arrays are reshaped with an empty slot at index before the base
            // call, using the grid's current counts, so handlers of the base event see arrays that
            // match.
            _circuits = UpdateCircuitsInsertColumn(_circuits, index);
            _lacColumns = UpdateLacDataInsertColumn(_lacColumns, index);
            base.RaiseColumnInsertedEvent(index, rows);
        }

        protected override void RaiseColumnRemovedEvent(ushort index)
        {
            base.RaiseColumnRemovedEvent(index);
            // The base removes the column first, then a full rebuild reallocates every column to
            // the new shape.
            ReInitializeCircuiting();
        }

        public override void ResizeColumn(int index, int rows)
        {
            base.ResizeColumn(index, rows);
            // Rebuilds only the resized column, after the base has changed its row count.
            ReInitializeCircuiting(index);
        }

        public override void Add(IVenueItem newItem)
        {
            base.Add(newItem);
            // Rebuilds the column of the item's LocationHint, then refreshes powered input from
            // all models.
            ReInitializeCircuiting(newItem.LocationHint.X);
            UpdateTuningData();
        }

        /// <summary>
        /// After removal, the items in later rows move up one. For example, removing row 1 of 4
        /// moves rows 2 and 3 to rows 1 and 2, and the column shrinks to 3, which rebuilds its
        /// circuits. Dropping a rear-firing mark rebuilds it again.
        /// </summary>
        public override void Remove(IVenueItem item)
        {
            if (item == null) return;

            var column = -1;
            var row = -1;
            var col2 = 0;
            var res = TryGetItemPosition(item, ref column, ref row, ref col2);
            if (res)
            {
                Remove(item.Key, column, row);
                var rows = GetRowCount(column);
                for (var i = row + 1; i < rows; ++i)
                {
                    MoveItem(column, i, column, i - 1);
                }
                ResizeColumn(column, rows - 1);

                RemoveRearFiringItem(item);
            }
        }

        public override void Dispose()
        {
            // Guarded so a second call does nothing. It unsubscribes from the static template
            // manager and the current VRack template, which would otherwise keep this instance
            // alive.
            if (!_disposed)
            {
                _tuningData.Dispose();
                ClearCircuits();
                SubscribeWiringMode(_rackTemplate, false);
                RackTemplateManager.Instance.TemplateReplaced -= Instance_TemplateReplaced;
                RackTemplateManager.Instance.TemplateRemoved -= Instance_TemplateRemoved;
                _disposed = true;

                base.Dispose();
            }
        }

        public IConfigByLAC GetLacColumnHelper(int columnIndex)
        {
            // Returns null only when there are no columns; the index itself is not checked.
            if (_lacColumns.Any())
            {
                return _lacColumns[columnIndex].LACColumn;
            }
            return null;
        }

        public void PopulateLacData()
        {
            // Asks each column's helper to pull LAC data for each circuit its adapter reports.
            foreach (var cd in _lacColumns)
            {
                var cic = cd.LACColumn.GetCircuits();
                foreach (var ci in cic)
                {
                    cd.LACHelper.PullAssociatedLACDataFromArray(ci);
                }
            }
        }

        /// <summary>
        /// Builds arrays sized to the grid's current counts. Columns before index are copied as
        /// they are, index stays empty, and later ones come from index-1, with rows cut to the new
        /// height. For example, inserting at 1 into 3 columns gives new 0 from old 0, new 1 empty,
        /// new 2 from old 1 and new 3 from old 2.
        /// </summary>
        private SpeakerCircuit[][] UpdateCircuitsInsertColumn(SpeakerCircuit[][] source, int columnIndex)
        {
            var newCircuits = new SpeakerCircuit[ColumnCount][];

            for (var i = 0; i < ColumnCount; ++i)
            {
                newCircuits[i] = new SpeakerCircuit[GetRowCount(i)];
            }

            for (var column = 0; column < ColumnCount; ++column)
            {
                var tempIdx = column;
                if (column != columnIndex)
                {
                    if (column > columnIndex)
                        tempIdx = column - 1;
                    for (var row = 0; row < GetRowCount(column) && row < source[tempIdx].Length; ++row)
                    {
                        newCircuits[column][row] = source[tempIdx][row];
                    }
                }
            }

            return newCircuits;
        }

        /// <summary>
        /// Same shift as for circuits; moved entries have their adapter's ColumnNumber updated, so
        /// adapters keep reading their own slot.
        /// </summary>
        private ColumnLACData[] UpdateLacDataInsertColumn(ColumnLACData[] source, int columnIndex)
        {
            var newLacDataGrid = new ColumnLACData[ColumnCount];

            for (var i = 0; i < ColumnCount; ++i)
            {
                if (i < columnIndex)
                {
                    newLacDataGrid[i] = source[i];
                }
                else if (i == columnIndex)
                {
                    newLacDataGrid[i] = new ColumnLACData(this, i);
                }
                else if (i > columnIndex)
                {
                    _lacColumns[i - 1].LACColumn.ColumnNumber = i;
                    newLacDataGrid[i] = source[i - 1];
                }
            }

            return newLacDataGrid;
        }

        public int SpeakerCount(SpeakerModel target)
        {
            // Counts only audience and monitor speaker items whose Model builds a SpeakerModel
            // equal to target.
            return Collection.OfType<IBasicDeviceInfo>()
                       .Where(item => item.Category == DeviceCategory.Audience_Speakers || item.Category == DeviceCategory.Monitor_Speakers)
                       .Select(item => new SpeakerModel(item.Model))
                       .Count(model => model == target);
        }

        public int SpeakerCountXLT()
        {
            return SpeakerArrayHelpers.SpeakerCountXLT(GetCircuits());
        }

        public int SpeakerCountBlur(bool topBoxes)
        {
            return SpeakerArrayHelpers.SpeakerCountBlur(topBoxes, GetCircuits());
        }

        public void AddRearFiringItem(IVenueItem item)
        {
            if (!RearFiringSpeakers.Contains(item))
            {
                RearFiringSpeakers.Add(item);
                ReInitializeCircuiting(item.LocationHint.X);
                // Marks storage dirty only when membership actually changed.
                TeltaNexStorage.IsDirty = true;
            }
        }

        public void RemoveRearFiringItem(IVenueItem item)
        {
            if (RearFiringSpeakers.Contains(item))
            {
                RearFiringSpeakers.Remove(item);
                ReInitializeCircuiting(item.LocationHint.X);
                TeltaNexStorage.IsDirty = true;
            }
        }

        /// <summary>
        /// True when any cell of the circuit holds a rear-firing item, so one rear-firing box marks
        /// the whole circuit.
        /// </summary>
        public bool IsCircuitRearFiring(int circuitId)
        {
            for (var i = 0; i < ColumnCount; ++i)
            {
                for (var j = 0; j < GetRowCount(i); ++j)
                {
                    var ckt = _circuits[i][j];
                    if (ckt == null || ckt.Id != circuitId)
                        continue;
                    var item = GetByElementKey(GetKeyAtPosition(i, j));
                    if (RearFiringSpeakers.Contains(item))
                        return true;
                }
            }
            return false;
        }

        public void PushAllLACDataToAmps()
        {
            // For each distinct circuit with a linked channel, the row passed on is the circuit's
            // first cell found by FindCircuitLocation, scanning columns then rows.
            for (var i = 0; i < ColumnCount; ++i)
            {
                var lacHelper = _lacColumns[i].LACColumn;
                foreach (var ckt in _circuits[i].Distinct())
                {
                    if (ckt == null)
                        continue;
                    var position = FindCircuitLocation(ckt.Id);
                    if (!position.HasValue)
                        continue;
                    foreach (var bandpass in ckt.Bandpasses.Where(x => x.IsAssociated))
                    {
                        var channel = bandpass.AssociatedBandpass as IChannelData;
                        if (channel != null)
                            lacHelper.LACHelper.PushAllLACDataToAmps(channel.DeviceKey, bandpass.CircuitId, position.Value.Y, channel.ChannelNumber);
                    }
                }
            }
        }

        /// <summary>
        /// X is the column and Y the row of the first match, scanning columns then rows; null when
        /// no cell has the Id.
        /// </summary>
        public System.Drawing.Point? FindCircuitLocation(int circuitId)
        {
            for (var i = 0; i < _circuits.Length; ++i)
            {
                for (var j = 0; j < _circuits[i].Length; ++j)
                {
                    if (_circuits[i][j] != null && _circuits[i][j].Id == circuitId)
                        return new Point(i, j);
                }
            }
            return null;
        }

        private ICircuit FindCircuit(int circuitId)
        {
            return
                _circuits.SelectMany(circuits => circuits, (circuits, circuit) => new { circuits, circuit }).Where(a => a.circuit != null).Select(a => a.circuit).FirstOrDefault(circuit => circuit.Id == circuitId);
        }

        /// <summary>
        /// Runs only when the first item is a generic speaker. It loads that speaker's preset onto
        /// each channel linked to a bandpass.
        /// </summary>
        public void SendGenericSpeakerSettings()
        {
            var device = Collection[0] as IVenueDevice;

            if (device == null)
                return;

            if (!SpeakerArrayHelpers.IsGenericSpeaker(device.ProductInfo.ProductName))
                return;

            GetPMNCMInstance();
            var genericSpeaker =_pmNCM.GetGenericSpeakerFromProductName(device.ProductInfo.ProductName);

            for (var i = 0; i < ColumnCount; ++i)
            {
                foreach (var ckt in _circuits[i].Distinct())
                {
                    if (ckt == null)
                        continue;

                    foreach (var bandpass in ckt.Bandpasses.Where(x => x.IsAssociated))
                    {
                        var channel = bandpass.AssociatedBandpass as IChannelData;
                        if (channel != null)
                            GenericSpeakerHelpers.LoadPreset(bandpass, channel.DeviceKey, channel.ChannelNumber, genericSpeaker);
                    }
                }
            }
        }

        private void UpdateTuningData()
        {
            UpdatePoweredInput(SpeakerArrayHelpers.GetAllModels((GriddedNodeCollection)this));
        }

        /// <summary>
        /// The first model with a PoweredInput other than None sets it on each alias that exposes
        /// tuning data, and on this instance; if no model has one, nothing changes.
        /// </summary>
        private void UpdatePoweredInput(IEnumerable<SpeakerModel> models)
        {
            foreach (var speaker in models)
            {
                if (speaker.PoweredInput != PoweredInput.None)
                {
                    foreach (var alias in from alias in AliasedArrays let model = alias as ISpeakerTuningData where model != null select alias)
                    {
                        ISpeakerTuningData model = alias;
                        // ReSharper disable once PossibleNullReferenceException
                        model.TuningData.PoweredInput = speaker.PoweredInput;
                    }
                    TuningData.PoweredInput = speaker.PoweredInput;
                    break;
                }
            }
        }

        /// <summary>
        /// Raises both bandpass notifications. Unless CheckLicense is suspended, it marks storage
        /// dirty and pushes LAC data to the newly linked channel for each column holding the
        /// circuit, using the circuit's first cell's row.
        /// </summary>
        private void BandpassAssociated(IBandpass bandpass)
        {
            if (bandpass == null)
                return;
            NotifyOfPropertyChange(() => HasAssociatedBandpass);
            NotifyOfPropertyChange(() => HasUnassociatedBandpass);
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.CheckLicense))
                return;

            TeltaNexStorage.IsDirty = true;

            for (var i = 0; i < _circuits.Length; ++i)
            {
                if (_circuits[i].FirstOrDefault(x => x != null && x.Id == bandpass.CircuitId) != null)
                {
                    var channel = bandpass.AssociatedBandpass as IChannelData;
                    TelnetLog.Assert(channel != null);
                    // ReSharper disable once PossibleInvalidOperationException
                    var position = FindCircuitLocation(bandpass.CircuitId).Value;
                    _lacColumns[i].LACHelper.PushAllLACDataToAmps(channel.DeviceKey, bandpass.CircuitId, position.Y, channel.ChannelNumber, true);
                }
            }
        }

        /// <summary>
        /// Only refreshes the notifications; no LAC data is pushed when a link is removed.
        /// </summary>
        private void BandpassUnassociated(IBandpass bandpass)
        {
            NotifyOfPropertyChange(() => HasAssociatedBandpass);
            NotifyOfPropertyChange(() => HasUnassociatedBandpass);
        }


        /// <summary>
        /// These converters go through the shared cache for the three mode enums; SmallboxMode and
        /// VTX_V20Mode are written with ToString and read with Enum.Parse instead.
        /// </summary>
        private static BasicCircuitModes BasicCircuitModeFromString(string value)
        {
            return _enumDescrCache.StringToEnum<BasicCircuitModes>(value);
        }

        private static string BasicCircuitModeToString(BasicCircuitModes mode)
        {
            return _enumDescrCache.EnumToString<BasicCircuitModes>(mode);
        }

        private static SubwooferModes SubModeFromString(string value)
        {
            return _enumDescrCache.StringToEnum<SubwooferModes>(value);
        }

        private static string SubModeToString(SubwooferModes mode)
        {
            return _enumDescrCache.EnumToString<SubwooferModes>(mode);
        }

        private static LowFrequencyModes LowFrequencyModeFromString(string value)
        {
            return _enumDescrCache.StringToEnum<LowFrequencyModes>(value);
        }

        private static string LowFrequencyModeToString(LowFrequencyModes mode)
        {
            return _enumDescrCache.EnumToString<LowFrequencyModes>(mode);
        }

        /// <summary>
        /// Per-column bundle; its LACHelper gets the TuningData instance in place when the bundle
        /// is built.
        /// </summary>
        private class ColumnLACData : IDisposable
        {
            public ColumnLACData(CircuitableGriddedNodeCollection model, int column)
            {
                LACHelper = new LACDataHelper(model.TuningData);
                LACColumn = new CGNCColumnAdapter(model, column);
                LACData = null;
            }

            public CGNCColumnAdapter LACColumn { get; private set; }
            public LACDataHelper LACHelper { get; private set; }
            public List<byte> LACData { get; set; }

            public void Dispose()
            {
                // Nulls the adapter and bytes; code still holding the adapter keeps a reference to
                // it.
                LACHelper.Dispose();
                LACColumn = null;
                LACData = null;
            }
        }

        /// <summary>
        /// A one-column view used by LAC code. It reads _model._lacColumns[_column] on each access,
        /// so changing ColumnNumber points it at another slot.
        /// </summary>
        class CGNCColumnAdapter : IConfigByLAC, Interfaces.IHaveICircuits
        {
            private readonly CircuitableGriddedNodeCollection _model;

            #region Constructors
            public CGNCColumnAdapter(CircuitableGriddedNodeCollection model, int column)
            {
                _model = model;
                _column = column;
            }
            #endregion

            #region Implementation of IConfigByLAC

            public LACDataHelper LACHelper
            {
                get
                {
                    return _model._lacColumns[_column].LACHelper;
                }
            }

            public List<byte> LACData
            {
                get
                {
                    return _model._lacColumns[_column].LACData;
                }
                set
                {
                    _model._lacColumns[_column].LACData = value;
                }
            }

            public int Count
            {
                get
                {
                    // Counts non-empty cells, and AllVenueDevices uses this count as its row
                    // bound.
                    return _model.CountNonEmptyCellsInColumn(_column);
                }
            }

            /// <summary>
            /// Collects devices from rows 0 to Count-1 and reverses them, so the last row comes
            /// first.
            /// </summary>
            public List<IVenueDevice> AllVenueDevices
            {
                get
                {
                    var a = new List<IVenueDevice>();
                    for (var i = 0; i < Count; ++i)
                    {
                        var item = _model.GetItemAtPosition(_column, i);
                        var temp2 = item as IVenueDevice;
                        if (temp2 != null)
                            a.Add(temp2);
                    }
                    a.Reverse();
                    return a;
                }
            }

            /// <summary>
            /// Get the venue device by its position in the venue tree
            /// </summary>
            public IVenueDevice GetDeviceAtPosition(Point pt)
            {
                return _model.GetItemAtPosition(_column, pt.Y) as IVenueDevice;
            }

            /// <summary>
            /// Skips the column given by thisCol, not the adapter's own column. It lists one
            /// SpeakerModel per distinct product name from the other columns.
            /// </summary>
            public List<SpeakerModel> DevicesInOtherColumns(int thisCol)
            {
                var devices = new List<SpeakerModel>();
                for (var j = 0; j < _model.ColumnCount; ++j)
                {
                    if (j == thisCol)
                        continue;
                    var count = _model.CountNonEmptyCellsInColumn(j);
                    for (var k = 0; k < count; ++k)
                    {
                        var temp = _model.GetItemAtPosition(j, k) as IVenueDevice;
                        if (temp != null)
                        {
                            var speakerName = temp.ProductInfo.ProductName;
                            var model = new SpeakerModel(speakerName);
                            if (devices.Find(mm => mm == model) == null)
                                devices.Add(model);
                        }
                    }
                }
                return devices;
            }


            public List<ICircuit> GetCircuits()
            {
                // Distinct over the column's cells; an empty cell can add a null entry.
                var circuits = new List<ICircuit>(_model.Circuits[_column].Distinct());
                return circuits;
            }

            /// <summary>
            /// The positions in the list(Array) of a device being a bandpass
            /// </summary>
            public List<System.Drawing.Point> GetPositionsInCircuit(int circuitId)
            {
                var positions = new List<System.Drawing.Point>();
                for (var i = 0; i < _model.Circuits[_column].Length; ++i)
                {
                    if ((_model.Circuits[_column][i] != null) && (_model.Circuits[_column][i].Id == circuitId))
                    {
                        positions.Add(new Point(_column, i));
                    }
                }
                positions.Sort((comp1, comp2) => comp1.Y.CompareTo(comp2.Y));
                return positions;
            }

            public string DisplayName
            {
                get { return _model.DisplayName + "{ Column Number: " + (_column + 1) + "}"; }
            }

            public ICircuit GetCircuitById(int circuitId)
            {
                for (var i = 0; i < _model.Circuits[_column].Length; ++i)
                {
                    if ((_model.Circuits[_column][i] != null) && (_model.Circuits[_column][i].Id == circuitId))
                    {
                        return _model.Circuits[_column][i];
                    }
                }
                return null;
            }

            public void SetupCircuits()
            {
                _model.ReInitializeCircuiting(_column);
            }

            /// <summary>
            /// Clears every column, then re-circuits each in side order. Unlike
            /// ReInitializeCircuiting(), it does not resize, and each column's LAC bytes are
            /// dropped.
            /// </summary>
            public void SetupAllCircuits()
            {
                _model.ClearCircuits();
                var index = _model.GetStartColumnForLoop();
                while (_model.CompareForEndLoop(index))
                {
                    _model.ReInitializeCircuiting(index);
                    _model.ModifyColumnIterator(ref index);
                }
            }

            public void SetupAllCircuits(List<Tuple<SpeakerModel, List<int>>> lacGroups)
            {
                _model.SetupAllCircuits(_column, lacGroups);
            }

            /// <summary>
            /// This Venues' element key
            /// </summary>
            public IVenueElementKey Path
            {
                get
                {
                    return _model.Key;
                }
            }

            /// <summary>
            /// The index of a given model in a list(array)
            /// </summary>
            public int GetIndexOf(IVenueItem item)
            {
                return item.LocationHint.Y;
            }

            /// <summary>
            /// For this array and each alias, picks the adapter of the matching column. When the
            /// two arrays sit on opposite sides and the alias is not stacked on end, the index is
            /// mirrored using this array's ColumnCount; for example, with 3 columns, 0 maps to 2.
            /// It falls back to this adapter when none is found.
            /// </summary>
            public List<IConfigByLAC> GetAliasedItemsAndSelf()
            {
                var ret = new List<IConfigByLAC>();
                foreach (var alias in _model.AliasedArraysPlusSelf.Where(alias => alias != null))
                {
                    var aliasColumnIndex = ColumnNumber;
                    if (!alias.IsStackedOnEnd && ((_model.IsRightSide && alias.IsLeftSide) || (_model.IsLeftSide && alias.IsRightSide)))
                        aliasColumnIndex = _model.ColumnCount - aliasColumnIndex - 1;
                    var lacHelper = alias.GetLacColumnHelper(aliasColumnIndex);
                    if ((lacHelper != null) && !ret.Contains(lacHelper))
                        ret.Add(lacHelper);
                }
                if (ret.Count == 0)
                    ret.Add(this);

                return ret;
            }
            /// <summary>
            /// With InvertYAxis false, boxBelow must be among boxAbove's lighter models; with it
            /// true, the check is the other way round.
            /// </summary>
            public bool CanPositionSpeakers(string boxAbove, string boxBelow)
            {
                SpeakerModel model1 = new SpeakerModel(boxAbove);
                SpeakerModel model2 = new SpeakerModel(boxBelow);
                if (!_model.InvertYAxis)
                    return (StackableSpeakers.GetLighterModels(model1).Contains(model2));
                return (StackableSpeakers.GetLighterModels(model2).Contains(model1));
            }
            #endregion

            #region Private Members
            private int _column = -1;
            #endregion


            public int ColumnNumber
            {
                get { return _column; }
                set { _column = value; }
            }

            public bool HasPoweredSpeakers
            {
                get
                {
                    return _model.GNCSpeakerModels[_column].Any(sp => sp != null && sp.IsPowered);
                }
            }

            public bool DeviceIsRearFiring(int deviceIndex)
            {
                // Checked through the cell's circuit, so the result is true when any cell sharing
                // that circuit is rear-firing.
                var circuit = _model._circuits[_column][deviceIndex];
                return (circuit != null) && _model.IsCircuitRearFiring(circuit.Id);
            }

            /// <summary>
            /// Makes the drawing reflect the speaker facing upside down.
            /// </summary>
            public void MakeDeviceRearFiring(int deviceIndex, bool rearFiring)
            {
                // Goes through AddRearFiringItem and RemoveRearFiringItem, so the column is
                // re-circuited and storage marked dirty.
                var item = _model.GetByElementKey(_model.GetKeyAtPosition(_column, deviceIndex));
                if (rearFiring)
                {
                    if (!_model.RearFiringSpeakers.Contains(item))
                        _model.AddRearFiringItem(item);
                }
                else
                {
                    if (_model.RearFiringSpeakers.Contains(item))
                        _model.RemoveRearFiringItem(item);
                }
            }

            public bool InvertYAxis
            {
                get
                {
                    return _model.InvertYAxis;
                }
            }

            public bool IsStackedOnEnd
            {
                get
                {
                    return _model.IsStackedOnEnd;
                }
            }

            public HouseOrientation AssociatedRackOrientation
            {
                get
                {
                    return _model.AssociatedRackOrientation;
                }
            }

            public bool IsMirrored
            {
                get { return _model.IsMirrored; }
            }
        }

        #region XMLSerialization

        /// <summary>
        /// Element and attribute names for this class's XML. IsRotatedAsMonitor's value matches the
        /// IsRotatated property name and is only read, never written.
        /// </summary>
        internal class XmlTags
        {
            public const string AliasedArraysKeys = "AliasedArraysKeys";
            public const string InvertYAxis = "InvertYAxis";
            public const string IsStackedOnEnd = "IsStackedOnEnd";
            public const string IsUsingArrayFrame = "IsUsingArrayFrame";
            public const string HouseOrientation = "HouseOrientation";
            public const string UseSpareChannels = "UseSpareChannels";
            public const string SpareChannelRackOrientation = "SpareChannelRackOrientation";
            public const string TopBoxCircuitMode = "TopBoxCircuitMode";
            public const string SubwooferCircuitMode = "SubwooferCircuitMode";
            public const string SubMode = "SubMode";
            public const string LowFrequencyMode = "LowFrequencyMode";
            public const string SmallboxMode = "SmallboxMode";
            public const string VTX_V20Mode = "VTX_V20Mode";
            public const string IsRotatedAsMonitor = "IsRotatated";
            public const string IsRotated = "IsRotated";
            public const string IsSideBySide = "IsSideBySide";
            public const string IsMonitor = "IsMonitor";
            public const string RackTemplate = "RackTemplate";
            public const string OutputWiringMode = "OutputWiringMode";
            public const string SubTemplate = "SubTemplate";
            public const string Bandpasses = "Bandpasses";
            public const string Lac = "Lac";
            public const string LacColumn = "Column";
            public const string LacColumnInstanceData = "InstanceData";
            public const string SuggestedRackOffset = "SuggestedRackOffset";
            public const string SuggestedRackRegion = "SuggestedRackRegion";
            public const string SuggestedOffsetFrom = "SuggestedOffsetFrom";
            public const string SpeakerTuningData = "SpeakerTuningData";
            public const string Circuits = "Circuits";
            public const string CircuitPositions = "CircuitPositions";
            public const string CircuitPosition = "CircuitPosition";
            public const string Column = "Column";
            public const string Row = "Row";
            public const string Id = "Id";
            public const string Key = "Key";
        }

        /// <summary>
        /// Writes alias keys, flags, tuning data, modes and templates, then each distinct circuit
        /// once, then a position entry per cell that points to a circuit Id, and finally the LAC
        /// data. FromXml reads in this layout.
        /// </summary>
        protected override void AddUniqueXmlData(XElement element)
        {
            base.AddUniqueXmlData(element);

            var keys = new XElement(XmlTags.AliasedArraysKeys);
            element.Add(keys);
            // Keys come from the live AliasedArrays, not from AliasedArrayKeys.
            foreach (var aliasedArray in AliasedArrays.Select(alias => alias.Key))
                keys.Add(aliasedArray.ToXml());

            element.SetAttributeValue(XmlTags.InvertYAxis, InvertYAxis);
            
            var converter = new EnumConverter(typeof(HouseOrientation));
            element.SetAttributeValue(XmlTags.HouseOrientation, converter.ConvertToString(AssociatedRackOrientation));
            element.SetAttributeValue(XmlTags.UseSpareChannels, UseSpareChannels);
            element.SetAttributeValue(XmlTags.SpareChannelRackOrientation, converter.ConvertToString(SpareChannelRackOrientation));
            if (SuggestedRackOffset != null)
                element.SetAttributeValue(XmlTags.SuggestedRackOffset, new VectorConverter().ConvertToInvariantString(SuggestedRackOffset));
            element.SetAttributeValue(XmlTags.SuggestedRackRegion, new SizeConverter().ConvertToInvariantString(SuggestedRackRegion));
            element.SetAttributeValue(XmlTags.SuggestedOffsetFrom, new EnumConverter(typeof(OffsetOrientation)).ConvertToString(SuggestedOffsetFrom));
            element.Add(TuningData.ToXml());
            element.Add(new XElement(XmlTags.TopBoxCircuitMode, BasicCircuitModeToString(TopBoxCircuitMode)));
            element.Add(new XElement(XmlTags.SubwooferCircuitMode, BasicCircuitModeToString(SubwooferCircuitMode)));
            element.Add(new XElement(XmlTags.SubMode, SubModeToString(SubMode)));
            element.Add(new XElement(XmlTags.LowFrequencyMode, LowFrequencyModeToString(LowFrequencyMode)));
            element.Add(new XElement(XmlTags.SmallboxMode, SmallboxMode));
            element.Add(new XElement(XmlTags.VTX_V20Mode, VTX_V20Mode));
            // IsRotatated is written under the IsRotated tag.
            element.Add(new XElement(XmlTags.IsRotated, IsRotatated.ToString()));
            element.Add(new XElement(XmlTags.IsSideBySide, IsSideBySide.ToString()));
            element.Add(new XElement(XmlTags.IsMonitor, IsMonitor.ToString()));

            // The rack template is stored by name, with its wiring mode added as an attribute when
            // it is a VRackTemplate.
            var rackTemplateElement = new XElement(XmlTags.RackTemplate, RackTemplate.Name);
            var rt = RackTemplate as VRackTemplate;
            if (rt != null)
            {
                rackTemplateElement.SetAttributeValue(XmlTags.OutputWiringMode, rt.OutputWiringMode);
            }
            element.Add(rackTemplateElement);
            if (SubTemplate != null)
            {
                var subTemplateElement = new XElement(XmlTags.SubTemplate, SubTemplate.Name);
                rt = SubTemplate as VRackTemplate;
                if (rt != null)
                {
                    subTemplateElement.SetAttributeValue(XmlTags.OutputWiringMode, rt.OutputWiringMode);
                }
                element.Add(subTemplateElement);
            }

            var circuitsElement = new XElement(XmlTags.Circuits);
            element.Add(circuitsElement);
            foreach (var circuit in GetCircuits())
            {
                var cCircuit = (SpeakerCircuit)circuit;
                var circuitData = cCircuit.ToXml();
                circuitsElement.Add(circuitData);
            }

            var positionsElement = new XElement(XmlTags.CircuitPositions);
            element.Add(positionsElement);
            for (var i = 0; i < ColumnCount; ++i)
            {
                for (var j = 0; j < GetRowCount(i); ++j)
                {
                    var circuit = _circuits[i][j];
                    if (circuit == null)
                        continue;
                    var position = new XElement(XmlTags.CircuitPosition);
                    position.SetAttributeValue(XmlTags.Column, i);
                    position.SetAttributeValue(XmlTags.Row, j);
                    position.SetAttributeValue(XmlTags.Id, circuit.Id);
                    positionsElement.Add(position);
                }
            }

            element.Add(CreateCircuitingDataElement());
        }

        /// <summary>
        /// One Column element per column. Each occupied cell adds a CircID element filled by the
        /// helper, so a shared circuit is written once per cell, and the column's raw bytes follow
        /// as Base64.
        /// </summary>
        private XElement CreateCircuitingDataElement()
        {
            var lac = new XElement(XmlTags.Lac);

            for (var i = 0; i < ColumnCount; ++i)
            {
                var columnElement = new XElement("LACCircuitData");

                for (var j = 0; j < GetRowCount(i); ++j)
                {
                    var circuit = _circuits[i][j];
                    if (circuit == null) continue;

                    var circElement = new XElement("CircID");
                    _lacColumns[i].LACHelper.WriteLACData(circuit.Id, circElement);
                    columnElement.Add(circElement);
                }

                var lacColumnElement = new XElement(XmlTags.LacColumn);
                lacColumnElement.Add(columnElement);
                if (_lacColumns[i].LACData != null)
                    lacColumnElement.Add(new XElement(XmlTags.LacColumnInstanceData,
                                 Convert.ToBase64String(_lacColumns[i].LACData.ToArray())));
                lac.Add(lacColumnElement);
            }
            return lac;
        }

        public override void FromXml(XElement element)
        {
            // Alias keys are only gathered here. Each mode and template setter below can rebuild
            // circuits as it is read; ReInitializeSizing later discards that work and the saved
            // circuits replace it.
            base.FromXml(element);

            var keys = element.Element(XmlTags.AliasedArraysKeys);
            if (keys != null)
            {
                foreach (var obj in keys.Elements())
                {
                    var key = BaseModel.KeyFactory.MakeKeyFromXml(obj);
                    if (key != null)
                        AliasedArrayKeys.Add(key);
                }
            }

            var attribute = element.Attribute(XmlTags.InvertYAxis);
            if (attribute != null)
                InvertYAxis = Convert.ToBoolean(attribute.Value);

            var converter = new EnumConverter(typeof(HouseOrientation));
            attribute = element.Attribute(XmlTags.HouseOrientation);
            if (attribute != null)
            {
                var orientation = converter.ConvertFromString(attribute.Value);
                if (orientation != null) AssociatedRackOrientation = (HouseOrientation)orientation;
            }

            attribute = element.Attribute(XmlTags.UseSpareChannels);
            if (attribute != null)
            {
                UseSpareChannels = Convert.ToBoolean(attribute.Value);
            }

            attribute = element.Attribute(XmlTags.SpareChannelRackOrientation);
            if (attribute != null)
            {
                var orientation = converter.ConvertFromString(attribute.Value);
                if (orientation != null) SpareChannelRackOrientation = (HouseOrientation)orientation;
            }

            attribute = element.Attribute(XmlTags.SuggestedRackOffset);
            if (attribute != null)
            {
                var vect = new VectorConverter().ConvertFromInvariantString(attribute.Value);
                if (vect != null) SuggestedRackOffset = (Vector)vect;
            }

            attribute = element.Attribute(XmlTags.SuggestedRackRegion);
            if (attribute != null)
            {
                var size1 = new SizeConverter().ConvertFromInvariantString(attribute.Value);
                if (size1 != null) SuggestedRackRegion = (Size)size1;
            }

            attribute = element.Attribute(XmlTags.SuggestedOffsetFrom);
            if (attribute != null)
            {
                // Enum.Parse throws on an unknown name, unlike the converters used above.
                SuggestedOffsetFrom = (OffsetOrientation)Enum.Parse(typeof(OffsetOrientation), attribute.Value);
            }

            var speakerTuningDataElement = element.Element(XmlTags.SpeakerTuningData);
            if (speakerTuningDataElement != null)
                TuningData.FromXml(speakerTuningDataElement);

            var subelement = element.Element(XmlTags.TopBoxCircuitMode);
            if (subelement != null)
            {
                TopBoxCircuitMode = BasicCircuitModeFromString((subelement).Value);
            }

            subelement = element.Element(XmlTags.SubwooferCircuitMode);
            if (subelement != null)
            {
                SubwooferCircuitMode = BasicCircuitModeFromString((subelement).Value);
            }

            subelement = element.Element(XmlTags.SubMode);
            if (subelement != null)
            {
                SubMode = SubModeFromString((subelement).Value);
            }

            subelement = element.Element(XmlTags.LowFrequencyMode);
            if (subelement != null)
            {
                LowFrequencyMode = LowFrequencyModeFromString((subelement).Value);
            }

            subelement = element.Element(XmlTags.SmallboxMode);
            if (subelement != null)
            {
                SmallboxMode = (SmallboxModes)Enum.Parse(typeof(SmallboxModes), subelement.Value);
            }

            subelement = element.Element(XmlTags.VTX_V20Mode);
            if (subelement != null)
            {
                VTX_V20Mode = (VTX_V20Modes)Enum.Parse(typeof(VTX_V20Modes), subelement.Value);
            }

            subelement = element.Element(XmlTags.IsSideBySide);
            if (subelement != null)
            {
                IsSideBySide = bool.Parse(subelement.Value);
            }

            subelement = element.Element(XmlTags.IsRotated);
            if (subelement != null)
            {
                // The IsRotated tag fills IsRotatated.
                IsRotatated = bool.Parse(subelement.Value);
            }

            subelement = element.Element(XmlTags.IsMonitor);
            if (subelement != null)
            {
                IsMonitor = bool.Parse(subelement.Value);
            }

            // When an element named IsRotatated exists, it wins: rotation is cleared and its value
            // is taken as IsMonitor.
            subelement = element.Element(XmlTags.IsRotatedAsMonitor);
            if (subelement != null)
            {
                IsRotatated = false;
                IsMonitor = bool.Parse(subelement.Value);
            }

            subelement = element.Element(XmlTags.RackTemplate);
            if (subelement != null)
            {
                // ThreeWayPlusSubs is used when the element has no wiring-mode attribute.
                var wiringMode = VRackOutputWiringModes.ThreeWayPlusSubs;
                attribute = subelement.Attribute(XmlTags.OutputWiringMode);
                if (attribute != null)
                {
                    wiringMode = (VRackOutputWiringModes)Enum.Parse(typeof(VRackOutputWiringModes), attribute.Value);
                }

                // The setter rebuilds, recomputes LowFrequencyMode and subscribes. Setting the
                // wiring mode again on the template raises VRACK_PropertyChanged only if the
                // looked-up template had a different mode.
                RackTemplate = RackTemplateManager.Instance.Lookup(subelement.Value, wiringMode);
                var vrackTemplate = RackTemplate as VRackTemplate;
                if (vrackTemplate != null)
                {
                    vrackTemplate.OutputWiringMode = wiringMode;
                }
            }

            subelement = element.Element(XmlTags.SubTemplate);
            if (subelement != null)
            {
                var wiringMode = VRackOutputWiringModes.ThreeWayPlusSubs;
                attribute = subelement.Attribute(XmlTags.OutputWiringMode);
                if (attribute != null)
                {
                    wiringMode = (VRackOutputWiringModes)Enum.Parse(typeof(VRackOutputWiringModes), attribute.Value);
                }
                SubTemplate = RackTemplateManager.Instance.Lookup(subelement.Value, wiringMode);
                var vrackTemplate = SubTemplate as VRackTemplate;
                if (vrackTemplate != null)
                {
                    vrackTemplate.OutputWiringMode = wiringMode;
                }
            }

            // Empties and resizes every column to the loaded grid while keeping LAC bytes, so the
            // saved positions below fill clean arrays.
            ReInitializeSizing();
            subelement = element.Element(XmlTags.Circuits);
            var circuits = new List<SpeakerCircuit>();

            attribute = element.Attribute("IsStackedOnEnd");
            if (attribute != null) IsStackedOnEnd = Convert.ToBoolean(attribute.Value);

            // Assumes the Circuits element exists.
            foreach (var bandpasselem in subelement.Elements("SpeakerCircuit"))
            {
                var circuit = SpeakerCircuit.FromXml(bandpasselem, this,
                                                     BandpassAssociated, BandpassUnassociated);
                circuits.Add(circuit);
            }

            var positionsElement = element.Element(XmlTags.CircuitPositions);
            // ReSharper disable once PossibleNullReferenceException
            var positions = positionsElement.Elements(XmlTags.CircuitPosition);
            var circuitPositions = positions as XElement[] ?? positions.ToArray();
            foreach (var circuitPosition in circuitPositions)
            {
                var column = Convert.ToInt32(circuitPosition.Attribute(XmlTags.Column).Value);
                var row = Convert.ToInt32(circuitPosition.Attribute(XmlTags.Row).Value);
                var circuitId = Convert.ToInt32(circuitPosition.Attribute(XmlTags.Id).Value);
                // Cells with the same Id get the same object; an Id matching no parsed circuit
                // leaves the cell null.
                _circuits[column][row] = circuits.FirstOrDefault(x => x.Id == circuitId);
            }

            // Distributed-fill arrays keep no LAC data from XML.
            if (IsDistributedFill) return;
            var lac = element.Element(XmlTags.Lac);
            if (lac == null) return;
            var index = 0;
            // Columns are matched by order, so the file must not hold more LAC columns than the
            // grid has.
            foreach (var xleColumn in lac.Elements(XmlTags.LacColumn)) // column
            {
                _lacColumns[index].LACHelper.ReadLACInfo(xleColumn);

                var data = xleColumn.Element(XmlTags.LacColumnInstanceData);
                if (data != null)
                    _lacColumns[index].LACData = new List<byte>(System.Convert.FromBase64String(data.Value));

                ++index;
            }
        }
        #endregion

        /// <summary>
        /// Looks the service up only when the cached reference is null.
        /// </summary>
        protected void GetPMNCMInstance()
        {
            if (_pmNCM == null)
            {
                _pmNCM = ServiceLocator.Instance.GetService<IPMNodeCollectionManager>();
            }
        }
    }
}
