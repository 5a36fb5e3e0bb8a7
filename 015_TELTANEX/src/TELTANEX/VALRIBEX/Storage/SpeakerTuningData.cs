/*
 * Keeps one speaker array's tuning selection consistent with the speakers in its own container and
 * in the whole venue. The selection covers top box, sub, crossover, throw, cardioid, downfill,
 * smallbox mode and powered input. Events from the NodeCollectionManager singleton adopt or
 * replace the top box and sub as speakers come and go. UpdateSpeakerInfo refreshes the model lists
 * and rebuilds the top box, sub, crossover, throw and, when needed, downfill choices in a fixed
 * order. Setters cascade, so a top box, sub, throw or crossover change can rebuild other choice
 * lists and reselect their values. The selection round-trips through an XML element.
 */
namespace TELTANEX.VALRIBEX.Storage
{
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text;
    using System.Windows;
    using System.Xml;
    using System.Xml.Linq;
    using global::Utilities;

    /// <summary>
    /// Instances built by the parameterless constructor subscribe to singleton node collection
    /// events and stay reachable from it until Dispose unsubscribes them. The copying constructor
    /// does not subscribe. Equality covers the selected values, not the choice lists or the Needs
    /// flags.
    /// </summary>
    public class SpeakerTuningData : NotificationBase, ILinqXml, System.IDisposable, IBlockMouseCapture
    {
        #region members
        /// <summary>
        /// Stored by UpdateSpeakerInfo. Until then it is null, and CheckForSubcompact leaves
        /// VT4883Count and VT4886Count as they are.
        /// </summary>
        private ISendSpeakerTuning _sendSpeakerTuning;
        private SpeakerModel _topBox;
        private SpeakerModel _sub;
        private Crossover _crossover;
        private Throw _throw;
        private Cardioid _cardioid;
        private PoweredInput _poweredInput;
        private Downfill _downfill;
        private SmallboxModes _smallboxMode;
        private string _crossoverInfo;
        private Visibility _crossoverInfoVisibility;
        private bool _needsTopBox;
        private bool _needsSub;
        private int _topBoxPanelRow;
        private int _subPanelRow;
        private Visibility _topBoxVisibility;
        private Visibility _subVisibility;
        private bool _needsSubcompact;
        private bool _needsBlur;
        private bool _needsThrow;
        private bool _needsDownfill;
        private bool _needsVRX;
        private bool _needsVTX_F;
        private bool _needsVTX_M20;
        private bool _needsCSX_F35;
        private bool _needsMonitor;
        private bool _needsSmalboxMode;
        /// <summary>
        /// Set in SpeakerAdded when a speaker lands in this instance's own container and that
        /// speaker's parent is a DistributedFill. For VRX tops, SetThrowChoices then offers the 1x,
        /// 2x and 3x throws together, instead of one size picked from the top box count.
        /// </summary>
        private bool _isDistributedFill;
        /// <summary>
        /// Written through the Dirty property, which ignores writes while Throw actions are
        /// suspended. InitializeData and the copying constructor write the field directly and
        /// bypass that check.
        /// </summary>
        private TuningDataStatus _dirty;
        /// <summary>
        /// True from InitializeData until UpdateSpeakerInfo or the GenericStatus setter clears it.
        /// While true, SpeakerAdded may adopt a sub found outside the own container, and SetupSub
        /// replaces an Empty sub with the first offered sub.
        /// </summary>
        private bool _firstTime;

        /// <summary>
        /// Maps a sub to the top boxes allowed with it, in preference order. Entry [0] becomes the
        /// default top box in SetCrossoverChoices and SpeakerAdded, so sub VT4880 defaults to
        /// VT4889 while VT4880A defaults to VTX_V25. Empty inside a list lets that sub run with no
        /// top box, and the Empty key lists the top boxes allowed with no sub. A sub missing from
        /// the keys fails IsValidCombination unless the powered-model rules let it pass.
        /// </summary>
        public static readonly Dictionary<SpeakerModel, List<SpeakerModel>> ValidTopBoxes =
            new Dictionary<SpeakerModel, List<SpeakerModel>>()
            {
                {
                    SpeakerModels.VT4880, new List<SpeakerModel>()
                    {
                        SpeakerModels.VT4889,
                        SpeakerModels.VT4889_M4,
                        SpeakerModels.VTX_V25,
                        SpeakerModels.VTX_V25_CS,
                        SpeakerModels.VT4888,
                        SpeakerModels.VT4887A,
                        SpeakerModels.VT4887,
                        SpeakerModels.Empty
                    }
                },
                {
                    SpeakerModels.VT4880A, new List<SpeakerModel>()
                    {
                        SpeakerModels.VTX_V25,
                        SpeakerModels.VTX_V25_CS,
                        SpeakerModels.VT4889,
                        SpeakerModels.VT4889_M4,
                        SpeakerModels.VT4888,
                        SpeakerModels.VT4887A,
                        SpeakerModels.VT4887,
                        SpeakerModels.Empty
                    }
                },
                {
                    SpeakerModels.VTX_G28, new List<SpeakerModel>()
                    {
                        SpeakerModels.VTX_V25,
                        SpeakerModels.VTX_V25_CS,
                        SpeakerModels.VTX_V25_II,
                        SpeakerModels.VTX_V25_II_CS,
                        SpeakerModels.VTX_V20,
                        SpeakerModels.Empty
                    }
                },
                {
                    SpeakerModels.VTX_S28, new List<SpeakerModel>()
                    {
                        SpeakerModels.VTX_V25,
                        SpeakerModels.VTX_V25_CS,
                        SpeakerModels.VTX_V25_II,
                        SpeakerModels.VTX_V25_II_CS,
                        SpeakerModels.VTX_V20,
                        SpeakerModels.Empty
                    }
                },
                {
                    SpeakerModels.VT4883,  new List<SpeakerModel>()
                    {
                        SpeakerModels.VT4886,
                        SpeakerModels.Empty
                    }
                },
                {
                    SpeakerModels.VT4882, new List<SpeakerModel>()
                    {
                        SpeakerModels.VT4888,
                        SpeakerModels.VT4887A,
                        SpeakerModels.VT4887,
                        SpeakerModels.Empty
                    }
                },
                {
                    SpeakerModels.VT4881A, new List<SpeakerModel>()
                    {
                        SpeakerModels.VT4887A,
                        SpeakerModels.VT4887,
                        SpeakerModels.Empty
                    }
                },
                {
                    SpeakerModels.VT4881ADP_DA, new List<SpeakerModel>()
                    {
                        SpeakerModels.VT4887ADP_DA,
                        SpeakerModels.VT4888DP_DA,
                        SpeakerModels.VT4889ADP_DA
                    }
                },
                {
                    SpeakerModels.VT4882DP_DA, new List<SpeakerModel>()
                    {
                        SpeakerModels.VT4887ADP_DA,
                        SpeakerModels.VT4888DP_DA,
                        SpeakerModels.VT4889ADP_DA
                    }
                },
                {
                    SpeakerModels.VT4880ADP_DA, new List<SpeakerModel>()
                    {
                        SpeakerModels.VT4887ADP_DA,
                        SpeakerModels.VT4888DP_DA,
                        SpeakerModels.VT4889ADP_DA
                    }
                },
                {
                    SpeakerModels.VRX915S, new List<SpeakerModel>()
                    {
                        SpeakerModels.VRX928LA,
                        SpeakerModels.VRX932LA_1,
                        SpeakerModels.VRX915M
                    }
                },
                {
                    SpeakerModels.VRX918S, new List<SpeakerModel>()
                    {
                        SpeakerModels.VRX928LA,
                        SpeakerModels.VRX932LA_1,
                        SpeakerModels.VRX915M
                    }
                },
                {
                    SpeakerModels.VTX_F18S, new List<SpeakerModel>()
                    {
                        SpeakerModels.VTX_F12,
                        SpeakerModels.VTX_F15,
                        SpeakerModels.VTX_M20,
                        SpeakerModels.VTX_M22,
                        SpeakerModels.CSX_F35_64,
                        SpeakerModels.CSX_F35_95
                    }
                },
                {
                    SpeakerModels.VTX_S25, new List<SpeakerModel>()
                    {
                        SpeakerModels.VTX_V20,
                        SpeakerModels.VTX_M20,
                        SpeakerModels.VTX_M22
                    }
                },
                {
                    SpeakerModels.Empty, new List<SpeakerModel>()
                    {
                        SpeakerModels.VTX_V25,
                        SpeakerModels.VTX_V25_CS,
                        SpeakerModels.VTX_V25_II,
                        SpeakerModels.VTX_V25_II_CS,
                        SpeakerModels.VT4889,
                        SpeakerModels.VT4889_M4,
                        SpeakerModels.VT4888,
                        SpeakerModels.VT4887A,
                        SpeakerModels.VT4887,
                        SpeakerModels.VT4886,
                        SpeakerModels.VRX928LA,
                        SpeakerModels.VRX932LA_1,
                        SpeakerModels.VRX915M,
                        SpeakerModels.VTX_F12,
                        SpeakerModels.VTX_F15,
                        SpeakerModels.VTX_V20,
                        SpeakerModels.VTX_M20,
                        SpeakerModels.VTX_M22,
                        SpeakerModels.CSX_F35_64,
                        SpeakerModels.CSX_F35_95
                    }
                }
            };
        #endregion

        /// <summary>
        /// ModelsInVenue is static, so this single list, and every later replacement of it by
        /// UpdateSpeakerInfo, is shared by all instances.
        /// </summary>
        static SpeakerTuningData()
        {
            ModelsInVenue = new List<SpeakerModel>();
        }

        public SpeakerTuningData()
        {
            // Must pass false: the choice collections are only created on the following lines, so
            // clearing them here would dereference null.
            InitializeData(false);
            TopBoxChoices = new ObservableCollection<SpeakerModel>();
            SubChoices = new ObservableCollection<SpeakerModel>();
            CrossoverChoices = new ObservableCollection<Crossover>();
            ThrowChoices = new ObservableCollection<Throw>();
            DownfillChoices = new ObservableCollection<Downfill>();
            SmallboxChoices = new ObservableCollection<SmallboxModes>();
            // Starts empty; UpdateSpeakerInfo replaces it with the models found under the
            // container it is given.
            ModelsInContainer = new List<SpeakerModel>();

            // When no preferences are loaded, DPDAVersion stays at the byte default of 0 for now,
            // which keeps NeedsDPDAV5 false until a later read finds a version.
            if (TeltaNexApplication.PMPreferences != null)
            {
                this.DPDAVersion = TeltaNexApplication.PMPreferences.DPDAVersion;
            }

            // Subscribing here means every instance built this way is held by the
            // NodeCollectionManager singleton and reacts to every speaker change in the venue
            // until Dispose runs.
            SubscribeNodeCollectionEvents(true);
        }

        /// <summary>
        /// Copies backing fields directly rather than through the setters, so no choices are
        /// rebuilt, no change notifications fire and the storage dirty flag is untouched.
        /// ModelsInContainer, _isDistributedFill, _sendSpeakerTuning, IsCompressionSuspension,
        /// NeedsDPDAV5 and the count properties are not copied, and no event subscription is made.
        /// </summary>
        public SpeakerTuningData(SpeakerTuningData data)
        {
            _topBox = data._topBox;
            _sub = data._sub;
            _crossover = data._crossover;
            _throw = data._throw;
            _cardioid = data._cardioid;
            _poweredInput = data._poweredInput;
            _downfill = data._downfill;
            _smallboxMode = data._smallboxMode;
            _crossoverInfo = data._crossoverInfo;
            _crossoverInfoVisibility = data._crossoverInfoVisibility;
            this.DPDAVersion = data.DPDAVersion;
            _needsTopBox = data._needsTopBox;
            _needsSub = data._needsSub;
            _topBoxPanelRow = data._topBoxPanelRow;
            _subPanelRow = data._subPanelRow;
            _topBoxVisibility = data._topBoxVisibility;
            _subVisibility = data._subVisibility;
            _needsSubcompact = data._needsSubcompact;
            _needsBlur = data._needsBlur;
            _needsThrow = data._needsThrow;
            _needsDownfill = data._needsDownfill;
            _needsVRX = data._needsVRX;
            _needsVTX_F = data._needsVTX_F;
            _needsVTX_M20 = data._needsVTX_M20;
            _needsCSX_F35 = data._needsCSX_F35;
            _needsMonitor = data._needsMonitor;
            _needsSmalboxMode = data._needsSmalboxMode;
            _dirty = data._dirty;
            _firstTime = data._firstTime;

            // Each list is a new ObservableCollection holding the same items, so adding or
            // removing choices on one instance does not change the other's lists.
            TopBoxChoices = new ObservableCollection<SpeakerModel>(data.TopBoxChoices);
            SubChoices = new ObservableCollection<SpeakerModel>(data.SubChoices);
            CrossoverChoices = new ObservableCollection<Crossover>(data.CrossoverChoices);
            ThrowChoices = new ObservableCollection<Throw>(data.ThrowChoices);
            DownfillChoices = new ObservableCollection<Downfill>(data.DownfillChoices);
            SmallboxChoices = new ObservableCollection<SmallboxModes>(data.SmallboxChoices);
        }

        /// <summary>
        /// Detaches this instance from the singleton's node and element events so it stops
        /// adjusting its top box and sub when speakers are added or removed anywhere in the venue.
        /// </summary>
        public void Dispose()
        {
            SubscribeNodeCollectionEvents(false);
        }

        /// <summary>
        /// Removal with freshly created delegates works because delegate equality compares target
        /// and method, so these remove exactly the handlers the constructor added.
        /// </summary>
        private void SubscribeNodeCollectionEvents(bool subscribe)
        {
            var ncm = NodeCollectionManager.Instance;

            if (subscribe)
            {
                ncm.ElementAdded += new ElementEventDelegate(ncm_ElementAdded);
                ncm.ElementRemoved += new ElementEventDelegate(ncm_ElementRemoved);
                ncm.NodeAdded += new NodeEventDelegate(ncm_NodeAdded);
                ncm.NodeRemoved += new NodeEventDelegate(ncm_NodeRemoved);
            }
            else
            {
                ncm.ElementAdded -= new ElementEventDelegate(ncm_ElementAdded);
                ncm.ElementRemoved -= new ElementEventDelegate(ncm_ElementRemoved);
                ncm.NodeAdded -= new NodeEventDelegate(ncm_NodeAdded);
                ncm.NodeRemoved -= new NodeEventDelegate(ncm_NodeRemoved);
            }
        }

        /// <summary>
        /// Writes backing fields directly, so no setter runs: nothing is rebuilt, nothing is
        /// announced and storage is not marked dirty. Besides the constructor, SpeakerRemoved calls
        /// this with clearCollections true when the last speaker leaves this instance's own array,
        /// which also empties every choice list.
        /// </summary>
        private void InitializeData(bool clearCollections)
        {
            // Default selection: no top box or sub, no crossover, XLT throw, no cardioid, DF
            // downfill and biamped smallbox mode, with no info text shown.
            _topBox = SpeakerModels.Empty;
            _sub = SpeakerModels.Empty;
            _crossover = Crossover.NONE;
            _throw = Throw.XLT;
            _cardioid = Cardioid.None;
            _poweredInput = PoweredInput.NONE;
            _downfill = Downfill.DF;
            _smallboxMode = SmallboxModes.Biamped;
            _crossoverInfo = string.Empty;
            _crossoverInfoVisibility = Visibility.Collapsed;

            if (TeltaNexApplication.PMPreferences != null)
            {
                this.DPDAVersion = TeltaNexApplication.PMPreferences.DPDAVersion;
            }
            
            // Both boxes start as needed and visible, with the top box panel in row 0 and the sub
            // panel in row 4, the same order SetPanelRows uses whenever a sub is needed.
            _needsTopBox = true;
            _needsSub = true;
            _topBoxPanelRow = 0;
            _subPanelRow = 4;
            _topBoxVisibility = Visibility.Visible;
            _subVisibility = Visibility.Visible;
            _needsSubcompact = false;
            _needsBlur = false;
            _needsThrow = false;
            _needsDownfill = false;
            _needsVRX = false;
            _needsVTX_F = false;
            _needsVTX_M20 = false;
            _needsCSX_F35 = false;
            _needsMonitor = false;
            _needsSmalboxMode = false;
            _isDistributedFill = false;
            _dirty = TuningDataStatus.Clean;
            // Clean status plus FirstTime true makes GenericStatus report true until
            // UpdateSpeakerInfo or the GenericStatus setter clears FirstTime.
            _firstTime = true;

            if (clearCollections)
            {
                TopBoxChoices.Clear();
                SubChoices.Clear();
                CrossoverChoices.Clear();
                ThrowChoices.Clear();
                DownfillChoices.Clear();
                SmallboxChoices.Clear();
            }
        }

        /// <summary>
        /// A new top box first refreshes NeedsSubcompact and the VT4883/VT4886 counts, because
        /// SetThrowChoices reads them. Crossover choices are then rebuilt before throw choices,
        /// since the VRX and VTX_F12/F15 throw branches test the chosen crossover. Only TopBoxText
        /// is announced here; the choice setters announce their own changes.
        /// </summary>
        public SpeakerModel TopBox
        {
            get { return _topBox; }

            set
            {
                if (_topBox != value)
                {
                    _topBox = value;
                    CheckForSubcompact();
                    SetCrossoverChoices();
                    SetThrowChoices();
                    this.OnPropertyChanged(data => data.TopBoxText);
                }
            }
        }

        /// <summary>
        /// VTX_V25_CS shows as "VTX V25", and both VTX_V25_II variants show as "VTX V25-II", so the
        /// compression-suspension models share display text with their plain ones. For any other
        /// model whose text starts with VTX, every underscore becomes a space; a text of "VTX_F12"
        /// would show as "VTX F12".
        /// </summary>
        public string TopBoxText
        {
            get
            {
                if (this.TopBox.Model == Model.VTX_V25_CS)
                    return "VTX V25";
                else if (this.TopBox.Model == Model.VTX_V25_II_CS)
                    return "VTX V25-II";
                else if (this.TopBox.Model == Model.VTX_V25_II)
                    return "VTX V25-II";
                var text = this.TopBox.ToString();
                if (text.StartsWith("VTX"))
                {
                    return text.Replace('_', ' ');
                }
                return text;
            }
            // Reverses the getter. The two shared texts map back to the compression-suspension
            // model or the plain one according to IsCompressionSuspension, which UpdateSpeakerInfo
            // derives from the container's models. Other VTX texts get their spaces turned back
            // into underscores before the SpeakerModel string constructor parses them. The result
            // goes through the TopBox setter with all its recomputation.
            set
            {
                if (value == "VTX V25")
                {
                    this.TopBox = IsCompressionSuspension ? SpeakerModels.VTX_V25_CS : SpeakerModels.VTX_V25;
                }
                else if (value == "VTX V25-II")
                {
                    this.TopBox = IsCompressionSuspension ? SpeakerModels.VTX_V25_II_CS : SpeakerModels.VTX_V25_II;
                }
                else
                {
                    if (value.StartsWith("VTX"))
                    {
                        value = value.Replace(' ', '_');
                    }
                    this.TopBox = new SpeakerModel(value);
                }
            }
        }

        /// <summary>
        /// A null sub is ignored outright, unlike in the TopBox setter. Any other change runs the
        /// same sequence as TopBox: subcompact check, crossover choices, then throw choices. Only
        /// SubText is announced.
        /// </summary>
        public SpeakerModel Sub
        {
            get { return _sub; }

            set
            {
                if (value == null) return;
                if (_sub != value)
                {
                    _sub = value;
                    CheckForSubcompact();
                    SetCrossoverChoices();
                    SetThrowChoices();
                    this.OnPropertyChanged(data => data.SubText);
                }
            }
        }

        /// <summary>
        /// Shows VTX sub names with spaces in place of underscores, and the setter converts back
        /// before parsing with the SpeakerModel string constructor. Unlike TopBoxText, there is no
        /// special case for compression-suspension models.
        /// </summary>
        public string SubText
        {
            get
            {
                var text = this.Sub.ToString();
                if (text.StartsWith("VTX"))
                {
                    return text.Replace('_', ' ');
                }
                return text;
            }
            set
            {
                if (value.StartsWith("VTX"))
                {
                    value = value.Replace(' ', '_');
                }
                this.Sub = new SpeakerModel(value);
            }
        }

        /// <summary>
        /// A real change announces itself, rebuilds CrossoverInfo and marks the whole storage
        /// dirty. Throw choices are rebuilt only for VTX F-series and VRX tops, since those throw
        /// lists differ between C80 and the other crossovers.
        /// </summary>
        public Crossover Crossover
        {
            set
            {
                if (_crossover != value)
                {
                    _crossover = value;
                    this.OnPropertyChanged(data => data.Crossover);
                    SetCrossoverInfo();
                    if (this.TopBox.IsVTX_FSeries || this.TopBox.IsVRXSeries)
                    {
                        SetThrowChoices();
                    }
                    TeltaNexStorage.IsDirty = true;                                            
                }                
            }
            get { return _crossover; }
        }

        /// <summary>
        /// Stores the value with none of the setter's work: no notification, no CrossoverInfo
        /// update, no throw rebuild and no storage dirty flag.
        /// </summary>
        public void SetCrossover(Crossover crossover)
        {
            _crossover = crossover;
        }

        /// <summary>
        /// A throw change rebuilds crossover choices because several depend on the throw. NONE is
        /// offered for VT4889/VT4888 under DPDA v5 only with LT and no sub, and C80 for a lone
        /// VRX928LA only with LT1x to LT3x. ResetCrossover may then change Crossover, whose setter
        /// can rebuild throw choices in turn. Each setter acts only when its value differs, so the
        /// chain stops at the first unchanged value.
        /// </summary>
        public Throw Throw
        {
            set
            {
                if (_throw != value)
                {
                    _throw = value;
                    SetCrossoverChoices();
                    this.OnPropertyChanged(data => data.Throw);
                    TeltaNexStorage.IsDirty = true;
                }
            } 
            get { return _throw; }
        }

        /// <summary>
        /// Like SetCrossover, stores the value without rebuilding crossover choices, notifying or
        /// marking storage dirty.
        /// </summary>
        public void SetThrow(Throw th)
        {
            _throw = th;
        }

        /// <summary>
        /// CheckForCardioid assigns this at the end of every UpdateSpeakerInfo call, so a value
        /// chosen earlier is overwritten there.
        /// </summary>
        public Cardioid Cardioid
        {
            set
            {
                if (_cardioid != value)
                {
                    _cardioid = value;
                    this.OnPropertyChanged(data => data.Cardioid);
                    TeltaNexStorage.IsDirty = true;
                }
            }
            get { return _cardioid; }
        }

        /// <summary>
        /// ResetDownfill assigns through here when the current downfill is no longer offered, which
        /// also marks the storage dirty.
        /// </summary>
        public Downfill Downfill
        {
            set
            {
                if (_downfill != value)
                {
                    _downfill = value;
                    this.OnPropertyChanged(data => data.Downfill);
                    TeltaNexStorage.IsDirty = true;
                }
            }
            get { return _downfill; }
        }

        /// <summary>
        /// Plain property with no notification. SetCrossoverChoices reads it for lone VRX928LA,
        /// VRX932LA_1, VRX915M, VTX_M20 and VTX_M22 tops, where Passive offers C2W_STX_VRX and
        /// other modes offer NONE. Changing it alone does not rebuild those choices.
        /// </summary>
        public SmallboxModes SmallboxMode
        {
            get { return _smallboxMode; }
            set { _smallboxMode = value; }
        }

        /// <summary>
        /// Written only by SetCrossoverInfo and FromXml. A null or empty value collapses the info
        /// line through CrossoverInfoVisibility, and any other text makes it visible.
        /// </summary>
        public string CrossoverInfo
        {
            get { return _crossoverInfo; }
            private set
            {
                if (_crossoverInfo != value)
                {
                    _crossoverInfo = value;
                    this.OnPropertyChanged(data => data.CrossoverInfo);
                    this.CrossoverInfoVisibility = (string.IsNullOrEmpty(value)) ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        public Visibility CrossoverInfoVisibility
        {
            get { return _crossoverInfoVisibility; }
            private set
            {
                if (_crossoverInfoVisibility != value)
                {
                    _crossoverInfoVisibility = value;
                    this.OnPropertyChanged(data => data.CrossoverInfoVisibility);
                }
            }
        }

        /// <summary>
        /// Read from the application preferences when they exist. A value of 50 with a powered top
        /// box or sub turns on NeedsDPDAV5. Equals compares this value only when the top box or sub
        /// is a DPDA model.
        /// </summary>
        private byte DPDAVersion { get; set; }
        
        /// <summary>
        /// Computed only in SetParametersFromBoxTypes, so it keeps its previous value (false at
        /// first) until UpdateSpeakerInfo runs. When true, it switches SetCrossoverChoices to its
        /// first branch, limits downfill to DF, and offers LT/ST throws for a powered top box
        /// present in the container.
        /// </summary>
        private bool NeedsDPDAV5 { get; set; }

        /// <summary>
        /// The setter neither marks storage dirty nor rebuilds choices. SpeakerAdded and
        /// SpeakerRemoved ignore speakers whose powered input differs from this value, and
        /// SetupTopBox and SetupSub filter candidates by it. Any value other than NONE lets
        /// SetCrossoverChoices offer C120 in its powered cases.
        /// </summary>
        public PoweredInput PoweredInput
        {
            get
            {
                return _poweredInput;
            }
            set
            {
                if (_poweredInput != value)
                {
                    _poweredInput = value;
                    this.OnPropertyChanged(data => data.PoweredInput);
                }
            }
        }

        /// <summary>
        /// Written by SetPanelRows, which swaps the top box and sub panels between rows 0 and 4.
        /// </summary>
        public int TopBoxPanelRow
        {
            get { return _topBoxPanelRow; }
            set 
            {
                if (_topBoxPanelRow != value)
                { 
                    _topBoxPanelRow = value;
                    this.OnPropertyChanged(data => data.TopBoxPanelRow);
                }
            }
        }

        public int SubPanelRow
        {
            get { return _subPanelRow; }
            set 
            {
                if (_subPanelRow != value)
                {
                    _subPanelRow = value;
                    this.OnPropertyChanged(data => data.SubPanelRow);
                }
            }
        }

        public Visibility TopBoxVisibility
        {
            get { return _topBoxVisibility; }
            set 
            {
                if (_topBoxVisibility != value)
                {
                    _topBoxVisibility = value;
                    this.OnPropertyChanged(data => data.TopBoxVisibility);
                }
            }
        }

        public Visibility SubVisibility
        {
            get { return _subVisibility; }
            set 
            {
                if (_subVisibility != value)
                {
                    _subVisibility = value;
                    this.OnPropertyChanged(data => data.SubVisibility);
                }
            }
        }

        public bool NeedsTopBox
        {
            get
            {
                return _needsTopBox;
            }
            set
            {
                if (_needsTopBox != value)
                {
                    _needsTopBox = value;
                    this.OnPropertyChanged(data => data.NeedsTopBox);
                }
            }
        }

        public bool NeedsSub
        {
            get
            {
                return _needsSub;
            }
            set
            {
                if (_needsSub != value)
                {
                    _needsSub = value;
                    this.OnPropertyChanged(data => data.NeedsSub);
                }
            }
        }

        public bool NeedsSubcompact
        {
            get
            {
                return _needsSubcompact;
            }
            set
            {
                if (_needsSubcompact != value)
                {
                    _needsSubcompact = value;
                    this.OnPropertyChanged(data => data.NeedsSubcompact);
                }
            }
        }

        public bool NeedsBlur
        {
            get
            {
                return _needsBlur;
            }
            set
            {
                if (_needsBlur != value)
                {
                    _needsBlur = value;
                    this.OnPropertyChanged(data => data.NeedsBlur);
                }
            }
        }

        public bool NeedsThrow
        {
            get
            {
                return _needsThrow;
            }
            set
            {
                if (_needsThrow != value)
                {
                    _needsThrow = value;
                    this.OnPropertyChanged(data => data.NeedsThrow);
                }
            }
        }

        public bool NeedsDownfill
        {
            get
            {
                return _needsDownfill;
            }
            set
            {
                if (_needsDownfill != value)
                {
                    _needsDownfill = value;
                    this.OnPropertyChanged(data => data.NeedsDownfill);
                }
            }
        }

        /// <summary>
        /// NeedsVRX through NeedsMonitor are plain flags without change notification, all
        /// recomputed together by SetParametersFromBoxTypes from the counts of the box types
        /// involved.
        /// </summary>
        public bool NeedsVRX
        {
            get
            {
                return _needsVRX;
            }
            set
            {
                _needsVRX = value;
            }
        }

        public bool NeedsVTX_F
        {
            get
            {
                return _needsVTX_F;
            }
            set
            {
                _needsVTX_F = value;
            }
        }

        public bool NeedsVTX_M20
        {
            get
            {
                return _needsVTX_M20;
            }
            set
            {
                _needsVTX_M20 = value;
            }
        }

        public bool NeedsCSX_F35
        {
            get
            {
                return _needsCSX_F35;
            }
            set
            {
                _needsCSX_F35 = value;
            }
        }

        public bool NeedsMonitor
        {
            get
            {
                return _needsMonitor;
            }
            set
            {
                _needsMonitor = value;
            }
        }

        /// <summary>
        /// VT4886Count and VT4883Count are filled by CheckForSubcompact; the other counts are
        /// filled by SetParametersFromBoxTypes, from the ISendSpeakerTuning given to
        /// UpdateSpeakerInfo. SetThrowChoices reads all of them, and SetCrossoverChoices reads
        /// VT4883Count.
        /// </summary>
        public int VT4886Count { get; set; }

        public int VT4883Count { get; set; }

        public int XLTBoxCount { get; set; }

        public int BlurTopBoxCount { get; set; }

        public int VRXTopboxCount { get; set; }

        public int VTXFTopboxCount { get; set; }

        /// <summary>
        /// True when any model in the shared venue list reports IsBigSub. Together with VT4883Count
        /// above zero, it unlocks C60_120, C60_160 and C60_300 for a VT4886 top box over a VT4883
        /// sub.
        /// </summary>
        public bool HasBigSubs { get; set; }

        /// <summary>
        /// While the status is BoxesChanged, SetThrowChoices replaces the throw with the first
        /// offered choice even when it is still offered. ResetCrossover does the same for a powered
        /// top box whose crossover is NONE.
        /// </summary>
        public TuningDataStatus Dirty
        {
            get { return _dirty; }
            set
            {
                // We're doing kind of a hack here. When a tuning data is loaded from HPROW, we suspend the Throw actions,
                // and the dirty flag is left as it is while they are suspended.
                if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Throw))
                {
                    _dirty = value;
                }
            }
        }

        public TuningDataStatus SendFlag { get; set; }

        /// <summary>
        /// Private wrapper over _firstTime; also stored to and read from XML, so a loaded tuning
        /// can come back in first-time state.
        /// </summary>
        private bool FirstTime
        {
            get { return _firstTime; }
            set { _firstTime = value; }
        }

        /// <summary>
        /// Recomputed in UpdateSpeakerInfo as true when any container model is compression
        /// suspension. TopBoxText's setter uses it to pick between the _CS and plain VTX_V25
        /// models.
        /// </summary>
        private bool IsCompressionSuspension { get; set; }

        /// <summary>
        /// Filled by SetupTopBox and emptied by InitializeData. The collection object is only
        /// replaced in the constructors, so bindings to it keep working across rebuilds.
        /// </summary>
        public ObservableCollection<SpeakerModel> TopBoxChoices { get; private set; }
        /// <summary>
        /// Builds a new list from TopBoxChoices on every read. Compression-suspension variants
        /// share texts, so duplicates are skipped: choices VTX_V25_II and VTX_V25_II_CS yield the
        /// single text "VTX V25-II". For other VTX models, only occurrences of "VTX_" become "VTX
        /// ", whereas TopBoxText replaces every underscore.
        /// </summary>
        public ObservableCollection<string> TopBoxChoicesTexts
        {
            get
            {
                var rc = new ObservableCollection<string>();
                string text;
                foreach (var choice in this.TopBoxChoices)
                {
                    if (choice.Model == Model.VTX_V25_CS)
                        text = "VTX V25";
                    else if (choice.Model == Model.VTX_V25_II)
                        text = "VTX V25-II";
                    else if (choice.Model == Model.VTX_V25_II_CS)
                        text = "VTX V25-II";
                    else
                    {
                        text = choice.ToString();
                        if (text.StartsWith("VTX"))
                        {
                            text = text.Replace("VTX_", "VTX ");
                        }
                    }
                    if (!rc.Contains(text))
                        rc.Add(text);
                }
                return rc;
            }
        }

        public ObservableCollection<SpeakerModel> SubChoices { get; private set; }
        /// <summary>
        /// Builds a new list on every read. VTX sub names get every underscore replaced by a space,
        /// matching SubText, and duplicates are not removed.
        /// </summary>
        public ObservableCollection<string> SubChoicesTexts
        {
            get
            {
                var rc = new ObservableCollection<string>();
                string text;
                foreach (var choice in this.SubChoices)
                {
                    text = choice.ToString();
                    if (text.StartsWith("VTX"))
                    {
                        text = text.Replace('_', ' ');
                    }
                    rc.Add(text);
                }
                return rc;
            }
        }
        
        /// <summary>
        /// Rebuilt by SetCrossoverChoices on each call and may be left empty; ResetCrossover then
        /// always ends with the crossover at NONE.
        /// </summary>
        public ObservableCollection<Crossover> CrossoverChoices { get; private set; }

        /// <summary>
        /// Rebuilt by SetThrowChoices. Several branches leave it empty or hold a single entry and
        /// fix the throw directly, for example VT4883 boxes without VT4886 force LT.
        /// </summary>
        public ObservableCollection<Throw> ThrowChoices { get; private set; }

        /// <summary>
        /// Rebuilt only by SetDownfillChoices, which UpdateSpeakerInfo calls when NeedsDownfill is
        /// set.
        /// </summary>
        public ObservableCollection<Downfill> DownfillChoices { get; private set; }

        public ObservableCollection<SmallboxModes> SmallboxChoices { get; private set; }

        /// <summary>
        /// Static and shared: UpdateSpeakerInfo on any instance replaces it with every speaker
        /// model under the root node collection. All instances then read that list for HasBigSubs,
        /// the VT4886 top box choice and the C60_120 offer for VTX_V20 over S28 or G28.
        /// </summary>
        public static IList<SpeakerModel> ModelsInVenue { get; set; }

        /// <summary>
        /// Models under this instance's own container, refreshed by UpdateSpeakerInfo. SetupTopBox
        /// and SetupSub prefer these over venue models, and several crossover and throw choices
        /// require a model to be present here.
        /// </summary>
        public IList<SpeakerModel> ModelsInContainer { get; set; }

        public int SurfaceScale { get{ return 1;}}

        #region methods

        /// <summary>
        /// Only when a top box is needed and a sub is not does the top box panel move to row 4 and
        /// the sub panel to row 0. Every other combination, including neither being needed,
        /// restores top box row 0 and sub row 4.
        /// </summary>
        private void SetPanelRows()
        {
            if (NeedsTopBox && !NeedsSub)
            {
                TopBoxPanelRow = 4;
                SubPanelRow = 0;
                return;
            }

            TopBoxPanelRow = 0;
            SubPanelRow = 4;
        }

        /// <summary>
        /// Rebuilds the crossover list from the top box, sub, throw, smallbox mode, powered input
        /// and container contents, taking only the first matching branch, then lets ResetCrossover
        /// choose a value. A combination matching no branch leaves the list empty, and the
        /// crossover becomes NONE.
        /// </summary>
        private void SetCrossoverChoices()
        {
            CrossoverChoices.Clear();

            // Under DPDA v5, only VT4889, VT4888 and VT4887A tops get their own lists. Any other
            // top box is offered C120 when the powered input is not NONE, and nothing otherwise.
            // Example: VT4889 with no sub and Throw LT gives NONE, CX, C60, C80; with Throw ST it
            // gives CX, C60, C80.
            if (NeedsDPDAV5)
            {
                if (TopBox.Model == Model.VT4889 || TopBox.Model == Model.VT4888)
                {
                    // Oddman Out situation - offer NONE with LT versus DPDA sub else offer CX/C60/C80
                    if (Sub.Model == Model.Empty && Throw == Throw.LT)
                    {
                        CrossoverChoices.Add(Crossover.NONE);
                    }
                    CrossoverChoices.Add(Crossover.CX);
                    CrossoverChoices.Add(Crossover.C60);
                    CrossoverChoices.Add(Crossover.C80);
                }
                else if (TopBox.Model == Model.VT4887A)
                {
                    // Oddman Out situation - offer NONE with LT versus DPDA sub else offer C60/C80
                    if (Sub.Model == Model.Empty && Throw == Throw.LT)
                    {
                        CrossoverChoices.Add(Crossover.NONE);
                    }
                    CrossoverChoices.Add(Crossover.C60);
                    CrossoverChoices.Add(Crossover.C80);
                }
                else if (PoweredInput != PoweredInput.NONE)
                {
                    // Powered valid for everything else
                    CrossoverChoices.Add(Crossover.C120);
                }
            }
            else
            {
                // VT4889, VT4889_M4, VT4888 and the four VTX_V25 variants with no sub get the
                // three-way crossovers. NONE is appended after them only for a powered top box, so
                // when ResetCrossover reselects it picks C3WX.
                if (Sub.Model == Model.Empty &&
                    (TopBox.Model == Model.VT4889 ||
                    TopBox.Model == Model.VT4889_M4 ||
                    TopBox.Model == Model.VT4888 ||
                    TopBox.Model == Model.VTX_V25 ||
                    TopBox.Model == Model.VTX_V25_CS ||
                    TopBox.Model == Model.VTX_V25_II ||
                    TopBox.Model == Model.VTX_V25_II_CS))
                {
                    //3WAY PWD STX/LTX :WX; 3WAY PWD STX/LTX :60; 3WAY PWD STX/LTX :80
                    CrossoverChoices.Add(Crossover.C3WX);
                    CrossoverChoices.Add(Crossover.C3W60);
                    CrossoverChoices.Add(Crossover.C3W80);

                            // PWD TOP 'NONE'
                    if (TopBox.IsPowered)
                    {
                        CrossoverChoices.Add(Crossover.NONE);
                    }
                }
                else if (!(Sub.Model == Model.Empty) &&
                    (TopBox.Model == Model.VT4889 ||
                    TopBox.Model == Model.VT4889_M4 ||
                    TopBox.Model == Model.VT4888 ||
                    TopBox.Model == Model.VTX_V25 ||
                    TopBox.Model == Model.VTX_V25_CS ||
                    TopBox.Model == Model.VTX_V25_II ||
                    TopBox.Model == Model.VTX_V25_II_CS))
                {
                    // The same top boxes over any sub get CX, C60 and C80 instead.
                    CrossoverChoices.Add(Crossover.CX);
                    CrossoverChoices.Add(Crossover.C60);
                    CrossoverChoices.Add(Crossover.C80);
                }
                else if (Sub.Model == Model.Empty && TopBox.Model == Model.VTX_V20)
                {                    
                    // A lone VTX_V20, like VTX_V20 over VTX_S25 below, gets C60, C80 and C120.
                    CrossoverChoices.Add(Crossover.C60);
                    CrossoverChoices.Add(Crossover.C80);
                    CrossoverChoices.Add(Crossover.C120);
                }
                else if (Sub.Model == Model.VTX_S25 && TopBox.Model == Model.VTX_V20)
                {
                    CrossoverChoices.Add(Crossover.C60);
                    CrossoverChoices.Add(Crossover.C80);
                    CrossoverChoices.Add(Crossover.C120);

                    // The combined C60_120 is added for VTX_V20 over VTX_S25 only when an S25 is
                    // in this container.
                    if (ModelsInContainer.Contains(SpeakerModels.VTX_S25))
                    {
                        CrossoverChoices.Add(Crossover.C60_120);
                    }
                }
                else if ((Sub.Model == Model.VTX_S28 || Sub.Model == Model.VTX_G28) && TopBox.Model == Model.VTX_V20)
                {
                    // For VTX_V20 over S28 or G28, when one of those subs is in the container,
                    // C60_120 is added only if the venue also holds VTX_S25. Otherwise C120 is
                    // added only when a V20 is in the container. Example: container V20 plus G28
                    // with an S25 elsewhere in the venue gives C60, C80, C60_120.
                    CrossoverChoices.Add(Crossover.C60);
                    CrossoverChoices.Add(Crossover.C80);
                    if (ModelsInContainer.Contains(SpeakerModels.VTX_G28) || ModelsInContainer.Contains(SpeakerModels.VTX_S28))
                    {
                        if (ModelsInVenue.Contains(SpeakerModels.VTX_S25))
                        {
                            CrossoverChoices.Add(Crossover.C60_120);
                        }
                    }
                    else if (ModelsInContainer.Contains(SpeakerModels.VTX_V20))
                    {
                        CrossoverChoices.Add(Crossover.C120);
                    }
                }
                else if (Sub.Model == Model.Empty && TopBox.Model == Model.VT4887)
                {            
                    // OddmanOut box goes to  2WX if biggest in system
                    if (this.NeedsBlur)
                    {
                        // With NeedsBlur set, a lone VT4887 offers only NONE; without blur it gets
                        // C2WX, C2W and CDF.
                        CrossoverChoices.Add(Crossover.NONE);
                    }
                    else
                    {
                        CrossoverChoices.Add(Crossover.C2WX);
                        CrossoverChoices.Add(Crossover.C2W);
                        CrossoverChoices.Add(Crossover.CDF);
                    }
                }
                else if (Sub.Model == Model.Empty && TopBox.Model == Model.VT4887A)
                {
                    // OddmanOut box goes to  2WX if biggest in system
                    if (this.NeedsBlur)
                    {
                        // A lone VT4887A follows the same blur rule, and without blur also offers
                        // C60, C80 and C100.
                        CrossoverChoices.Add(Crossover.NONE);
                    }
                    else
                    {
                        CrossoverChoices.Add(Crossover.C2WX);
                        CrossoverChoices.Add(Crossover.C2W);
                        CrossoverChoices.Add(Crossover.CDF);                        
                        CrossoverChoices.Add(Crossover.C60);
                        CrossoverChoices.Add(Crossover.C80);
                        CrossoverChoices.Add(Crossover.C100);
                    }
                }
                else if ((Sub.Model == Model.VT4880 ||
                          Sub.Model == Model.VT4880A ||
                          Sub.Model == Model.VT4882 ||
                          Sub.Model == Model.VT4881A) &&
                         TopBox.Model == Model.VT4887A)
                {
                    // VT4887A over VT4880, VT4880A, VT4882 or VT4881A offers C60 and C80, plus
                    // C100 only for VT4881A when blur is off.
                    if (this.NeedsBlur)
                    {
                        CrossoverChoices.Add(Crossover.C60);
                        CrossoverChoices.Add(Crossover.C80);
                    }
                    else if (Sub.Model == Model.VT4881A)
                    {
                        CrossoverChoices.Add(Crossover.C60);
                        CrossoverChoices.Add(Crossover.C80);
                        CrossoverChoices.Add(Crossover.C100);
                    }
                    else
                    {
                        CrossoverChoices.Add(Crossover.C60);
                        CrossoverChoices.Add(Crossover.C80);
                    }
                }
                else if ((Sub.Model == Model.VT4880 ||
                          Sub.Model == Model.VT4880A ||
                          Sub.Model == Model.VT4882 ||
                          Sub.Model == Model.VT4881A) &&
                         TopBox.Model == Model.VT4887)
                {
                    // VT4887 over the same subs offers only C80, and only under blur. Without blur
                    // the list stays empty and ResetCrossover sets NONE.
                    if (this.NeedsBlur)
                    {
                        CrossoverChoices.Add(Crossover.C80);
                    }
                }
                else if (Sub.Model == Model.Empty && TopBox.Model == Model.VT4886)
                {
                    //0'NONE'
                    CrossoverChoices.Add(Crossover.NONE);

                    // A lone VT4886 always offers NONE, and offers C80, C120, C160 and C300 only
                    // when the throw is not the Throw enum's zero value.
                    if (Throw != default(Throw))
                    {
                        CrossoverChoices.Add(Crossover.C80);
                        CrossoverChoices.Add(Crossover.C120);
                        CrossoverChoices.Add(Crossover.C160);
                        CrossoverChoices.Add(Crossover.C300);
                    }
                }
                else if (Sub.Model == Model.VT4883 && TopBox.Model == Model.VT4886)
                {
                    // VT4886 over VT4883 offers C80 through C300. The combined C60_ crossovers
                    // also need VT4883Count above zero and a big sub somewhere in the venue.
                    CrossoverChoices.Add(Crossover.C80);
                    CrossoverChoices.Add(Crossover.C120);
                    CrossoverChoices.Add(Crossover.C160);
                    CrossoverChoices.Add(Crossover.C300);

                    // and when there are VT4883s...                        
                    if (VT4883Count > 0 && this.HasBigSubs)
                    {
                        CrossoverChoices.Add(Crossover.C60_120);
                        CrossoverChoices.Add(Crossover.C60_160);
                        CrossoverChoices.Add(Crossover.C60_300);
                    }
                }
                else if ((Sub.Model == Model.VT4880 ||
                    Sub.Model == Model.VT4880A ||
                    Sub.Model == Model.VTX_G28 ||
                    Sub.Model == Model.VTX_S28) &&
                    TopBox.Model == Model.VT4886)
                {
                    // VT4886 over VT4880, VT4880A, VTX_G28 or VTX_S28 offers CX and C60 only.
                    CrossoverChoices.Add(Crossover.CX);
                    CrossoverChoices.Add(Crossover.C60);
                }
                else if (Sub.Model == Model.Empty &&
                    (TopBox.Model == Model.VRX928LA ||
                    TopBox.Model == Model.VRX932LA_1))
                {
                    // For a lone VRX928LA or VRX932LA_1, the first entry depends on SmallboxMode:
                    // Passive gives C2W_STX_VRX, and any other mode gives NONE.
                    if (this.SmallboxMode == SmallboxModes.Passive)
                    {
                        CrossoverChoices.Add(Crossover.C2W_STX_VRX);
                    }
                    else
                    {
                        CrossoverChoices.Add(Crossover.NONE);
                    }
                    // C80 is added only for LT1x, LT2x and LT3x, so with ST1x only the first entry
                    // is offered. Under any sub these two tops offer C80 alone.
                    if (Throw == Throw.LT1x || Throw == Throw.LT2x || Throw == Throw.LT3x)
                    {
                        CrossoverChoices.Add(Crossover.C80);
                    }
                }
                else if (!(Sub.Model == Model.Empty) &&
                    (TopBox.Model == Model.VRX928LA ||
                    TopBox.Model == Model.VRX932LA_1))
                {
                    CrossoverChoices.Add(Crossover.C80);
                }
                else if (Sub.Model == Model.Empty && TopBox.Model == Model.VRX915M)
                {
                    // A lone VRX915M uses the same smallbox rule, but adds C80 for every throw
                    // except ST. With any sub it offers C80 alone.
                    if (this.SmallboxMode == SmallboxModes.Passive)
                    {
                        CrossoverChoices.Add(Crossover.C2W_STX_VRX);
                    }
                    else
                    {
                        CrossoverChoices.Add(Crossover.NONE);
                    }
                    if (Throw != Throw.ST)
                    {
                        CrossoverChoices.Add(Crossover.C80);
                    }
                }
                else if (!(Sub.Model == Model.Empty) && TopBox.Model == Model.VRX915M)
                {
                    CrossoverChoices.Add(Crossover.C80);
                }
                else if (Sub.Model == Model.Empty &&
                        (TopBox.Model == Model.VTX_F12 || TopBox.Model == Model.VTX_F15))
                {                        
                    // A lone VTX_F12 or VTX_F15 offers C2W_STX_VRX and C80 regardless of smallbox
                    // mode; with a sub, only C80.
                    CrossoverChoices.Add(Crossover.C2W_STX_VRX);
                    CrossoverChoices.Add(Crossover.C80);
                }
                else if (!(Sub.Model == Model.Empty) &&
                        (TopBox.Model == Model.VTX_F12 || TopBox.Model == Model.VTX_F15))
                {
                    CrossoverChoices.Add(Crossover.C80);
                }
                else if (Sub.Model == Model.Empty &&
                        (TopBox.Model == Model.VTX_M20 || TopBox.Model == Model.VTX_M22))
                {
                    // A lone VTX_M20 or VTX_M22 takes its first entry from the smallbox rule and
                    // always adds C80; with a sub, only C80.
                    if (this.SmallboxMode == SmallboxModes.Passive)
                    {
                        CrossoverChoices.Add(Crossover.C2W_STX_VRX);
                    }
                    else
                    {
                        CrossoverChoices.Add(Crossover.NONE);
                    }
                    CrossoverChoices.Add(Crossover.C80);
                }
                else if (!(Sub.Model == Model.Empty) &&
                        (TopBox.Model == Model.VTX_M20 || TopBox.Model == Model.VTX_M22))
                {
                    CrossoverChoices.Add(Crossover.C80);
                }
                else if (TopBox.Model == Model.CSX_F35_64 || TopBox.Model == Model.CSX_F35_95)
                {
                    // CSX_F35_64 and CSX_F35_95 offer NONE only without a sub, and C80 in every
                    // case.
                    if (Sub.Model == Model.Empty)
                    {
                        CrossoverChoices.Add(Crossover.NONE);
                    }
                    CrossoverChoices.Add(Crossover.C80);
                }
                else if (TopBox.Model == Model.Empty && Sub.Model != Model.Empty)
                {
                    // With only a sub chosen, a powered input gives C120. Otherwise no crossover
                    // is listed, and the sub's first allowed top box is chosen instead, when the
                    // sub is a table key.
                    if (PoweredInput != PoweredInput.NONE)
                    {
                        CrossoverChoices.Add(Crossover.C120);
                    }
                    else
                    {
                        if (ValidTopBoxes.ContainsKey(Sub))
                        {
                            // The TopBox setter calls this method again for the new pair before
                            // the outer call reaches ResetCrossover. ResetCrossover therefore runs
                            // twice, the second time on the list the inner call built. Example
                            // without DPDA v5: sub VT4880 gets top box VT4889, and the inner call
                            // offers CX, C60, C80.
                            TopBox = ValidTopBoxes[Sub][0];
                        }
                    }
                }
            }

            ResetCrossover();
        }

        /// <summary>
        /// For a powered top box at NONE, NONE is kept while it is offered and the boxes have not
        /// changed; otherwise the first choice replaces it. In every other case, a crossover that
        /// is NONE or no longer offered becomes the first choice, and an empty list forces NONE.
        /// Example: an unpowered lone VT4887 without blur at NONE gets C2WX.
        /// </summary>
        private void ResetCrossover()
        {
            if (TopBox.IsPowered && Crossover == Crossover.NONE)
            {
                if (CrossoverChoices.Count > 0 && (Dirty == TuningDataStatus.BoxesChanged || !CrossoverChoices.Contains(Crossover)))
                {
                    // Assigning through the setter announces the change, rebuilds CrossoverInfo,
                    // marks storage dirty and may rebuild throw choices.
                    Crossover = CrossoverChoices[0];
                }
            }
            else
            {
                if (CrossoverChoices.Count > 0 && (Crossover == Crossover.NONE || !CrossoverChoices.Contains(Crossover)))
                {
                    this.Crossover = CrossoverChoices[0];
                }
                else if (CrossoverChoices.Count == 0)
                {
                    this.Crossover = Crossover.NONE;
                }
            }
            // Raised even when nothing changed, so bound views reread the crossover against the
            // rebuilt list.
            this.OnPropertyChanged(data => data.Crossover);
        }

        /// <summary>
        /// Sets explanatory text only for the combined crossovers. Every other case, including
        /// combinations not matched below, reaches the empty string at the end, which hides the
        /// info line.
        /// </summary>
        private void SetCrossoverInfo()
        {
            // conditionally set the CrossoverInfo if it applies...            
            if (this.TopBox.Model == Model.VTX_V20 && this.Crossover == Crossover.C60_120)
            {               
                // VTX_V20 with C60_120 over G28 or S28 names that sub. With another sub, the text
                // depends on the container contents.
                if (this.Sub.Model == Model.VTX_G28)
                {
                    this.CrossoverInfo = "G28 @ 60 w S25";
                    return;
                }
                else if (this.Sub.Model == Model.VTX_S28)
                {
                    this.CrossoverInfo = "S28 @ 60 w S25";
                    return;
                }
                else
                {
                    // Example: a container holding V20 and S25 gives "V20 @ 120 / S25 @ 60-120",
                    // and S25 without V20 gives "S25 @ 60-120". V20 without S25, or neither, falls
                    // through to the empty text.
                    var hasV20 = ModelsInContainer.Contains(SpeakerModels.VTX_V20);
                    var hasS25 = ModelsInContainer.Contains(SpeakerModels.VTX_S25);
                    if (hasV20)
                    {
                        if (hasS25)
                        {
                            this.CrossoverInfo = "V20 @ 120 / S25 @ 60-120";
                            return;
                        }
                    }
                    else if (hasS25)
                    {
                        this.CrossoverInfo = "S25 @ 60-120";
                        return;
                    }
                }                
            }
            else if (this.TopBox.Model == Model.VT4886)
            {
                // The combined VT4886 crossovers need a VT4883 in the container, and the text also
                // names VT4886 when one is present too. Example: C60_160 with both models gives
                // "VT4886 @ 160 / VT4883 @ 60-160".
                if (Crossover == Crossover.C60_120 || Crossover == Crossover.C60_160 || Crossover == Crossover.C60_300)
                {
                    var hasVT4883 = ModelsInContainer.Contains(SpeakerModels.VT4883);
                    var hasVT4886 = ModelsInContainer.Contains(SpeakerModels.VT4886);

                    if (hasVT4883)
                    {
                        if (hasVT4886)
                        {
                            if (Crossover == Crossover.C60_120)
                            {
                                this.CrossoverInfo = "VT4886 @ 120 / VT4883 @ 60-120";
                                return;
                            }
                            else if (Crossover == Crossover.C60_160)
                            {
                                this.CrossoverInfo = "VT4886 @ 160 / VT4883 @ 60-160";
                                return;
                            }
                            else if (Crossover == Crossover.C60_300)
                            {
                                this.CrossoverInfo = "VT4886 @ 300 / VT4883 @ 60-300";
                                return;
                            }
                        }
                    }

                    if (hasVT4883)
                    {
                        if (Crossover == Crossover.C60_120)
                        {
                            this.CrossoverInfo = "VT4883 @ 60-120";
                            return;
                        }
                        else if (Crossover == Crossover.C60_160)
                        {
                            this.CrossoverInfo = "VT4883 @ 60-160";
                            return;
                        }
                        else if (Crossover == Crossover.C60_300)
                        {
                            this.CrossoverInfo = "VT4883 @ 60-300";
                            return;
                        }
                    }
                    else
                    {
                        // Having no VT4883 in the container is reported through TelnetLog.Assert,
                        // and the info text is cleared.
                        TelnetLog.Assert(false);
                        this.CrossoverInfo = string.Empty;
                        return;
                    }                    
                }
            }            
            this.CrossoverInfo = string.Empty;
        }

        private void DebugCrossover()
        {
            var sb = new StringBuilder();
            sb.Append("Crossover: ");
            sb.Append(Crossover);
            sb.Append(":  ");
            foreach (var cross in CrossoverChoices)
            {
                sb.Append(cross);
                sb.Append(" | ");
            }
        }

        /// <summary>
        /// Public so callers can rebuild downfill choices directly; UpdateSpeakerInfo calls it only
        /// when NeedsDownfill is set. Blur or DPDA v5 restricts the list to DF; otherwise DF, ST_2W
        /// and LT_2WX are offered.
        /// </summary>
        public void SetDownfillChoices()
        {
            DownfillChoices.Clear();

            if (NeedsBlur || NeedsDPDAV5)
            {
                DownfillChoices.Add(Downfill.DF);
            }
            else
            {
                DownfillChoices.Add(Downfill.DF);
                DownfillChoices.Add(Downfill.ST_2W);
                DownfillChoices.Add(Downfill.LT_2WX);
            }

            ResetDownfill();
        }

        /// <summary>
        /// A downfill that is no longer offered becomes the first choice, which is DF in both
        /// lists, so turning blur on changes ST_2W to DF. A value still offered is kept, and the
        /// notification is raised in every case.
        /// </summary>
        private void ResetDownfill()
        {
            if (DownfillChoices.Count == 0)
            {
                this.Downfill = Downfill.DF;
            }
            else if (!DownfillChoices.Contains(Downfill))
            {
                this.Downfill = DownfillChoices[0];
            }
            this.OnPropertyChanged(data => data.Downfill);
        }

        /// <summary>
        /// Two non-empty powered models always pass, and an empty side passes when the other side
        /// is powered. Everything else must appear in ValidTopBoxes under the sub. Example for
        /// unpowered models: sub VT4883 with top VT4886 passes, while sub VT4883 with top VT4889
        /// fails, because that list holds only VT4886 and Empty.
        /// </summary>
        public static bool IsValidCombination(SpeakerModel topBox, SpeakerModel sub)
        {
            if (topBox != SpeakerModels.Empty && topBox.IsPowered && sub != SpeakerModels.Empty && sub.IsPowered) { return true; }
            
            // && binds tighter than ||, so this reads as (top empty and sub powered) or (sub empty
            // and top powered).
            if (topBox == SpeakerModels.Empty && sub.IsPowered || sub == SpeakerModels.Empty && topBox.IsPowered) { return true; }

            return ValidTopBoxes.ContainsKey(sub) && ValidTopBoxes[sub].Contains(topBox);            
        }

        /// <summary>
        /// The five subs that SetupSub may offer under a VT4886 top box when no container sub
        /// passes IsValidCombination with it.
        /// </summary>
        public static bool IsValidSubcompactSub(SpeakerModel sub)
        {
            return sub == SpeakerModels.VT4883 || 
                   sub == SpeakerModels.VT4880 || 
                   sub == SpeakerModels.VT4880A ||
                   sub == SpeakerModels.VTX_S28 ||
                   sub == SpeakerModels.VTX_G28;
        }

        /// <summary>
        /// True when the parent container carries this very tuning data, directly or through one of
        /// its aliased arrays. Any parent that is not a CircuitableGriddedNodeCollection, including
        /// null, gives false.
        /// </summary>
        private bool IsContainerOrAlias(IVenueItem container)
        {
            var nodeCollection = container as CircuitableGriddedNodeCollection;
            if (nodeCollection == null)
            {
                return false;
            }

            if (nodeCollection.TuningData == this)
            {
                return true;
            }

            List<CircuitableGriddedNodeCollection> aliases = nodeCollection.AliasedArraysPlusSelf;
            return aliases.Any(alias => alias.TuningData == this);
        }

        #region Watch the node collection events, set things accordingly

        /// <summary>
        /// Node and element events are handled alike. Each add or remove anywhere in the venue
        /// reaches every subscribed instance, and IsContainerOrAlias decides which instance owns
        /// the array.
        /// </summary>
        private void ncm_NodeAdded(Node n) { SpeakerAdded(n); }

        private void ncm_NodeRemoved(Node n) { SpeakerRemoved(n); }

        private void ncm_ElementAdded(IVenueItem item) { SpeakerAdded(item); }

        private void ncm_ElementRemoved(IVenueItem item) { SpeakerRemoved(item); }

        // Looks for IVenueItems that are speakers put in GriddedNodeCollection containers
        private void SpeakerAdded(IVenueItem item)
        {
            var iDeviceInfo = item as IBasicDeviceInfo;
            if (iDeviceInfo != null && SpeakerModel.IsSpeaker(iDeviceInfo.Model))
            {
                // Every instance sees the speaker, but only the owner of its parent container
                // treats it as a real box. Other instances may still adopt it to fill a first-time
                // default in SpeakerAdded(string, bool).
                Boolean isContainerOrAlias = IsContainerOrAlias(item.Parent);
                SpeakerAdded(iDeviceInfo.Model, isContainerOrAlias);
                // Panel rows are refreshed after adoption, since adoption may have changed
                // NeedsTopBox or NeedsSub.
                SetPanelRows();
                if (isContainerOrAlias)
                {
                    // Downfill and distributed fill are only evaluated by the owning instance,
                    // from the array the speaker joined.
                    CheckForDownfill(item);
                    _isDistributedFill = (item.Parent as DistributedFill) != null;
                }
            }
        }

        // Given a speaker model, configure the tuning data. Also used to set up default tuning data.
        public void SpeakerAdded(string deviceModel, Boolean isContainerOrAlias)
        {
            TelnetLog.Assert(SpeakerModel.IsSpeaker(deviceModel));

            // Built from the model string so its IsSub, IsPowered and PoweredInput can be checked
            // against the current selection.
            var sm = new SpeakerModel(deviceModel);
            var em = sm.Model;

            // Subs and top boxes can't be mixed with respect to poweredInput NONE <-> non-NONE
            if (sm.PoweredInput == this.PoweredInput)
            {
                if (sm.IsSub)
                {
                    // Check for new sub going into a box container (and not a default setup)
                    if (isContainerOrAlias)
                    {
                        // A sub joining the own container replaces the current one when no sub was
                        // chosen yet on a first-time setup, or when a sub is still needed; since
                        // && binds before ||, NeedsSub alone is enough. A top box that cannot pair
                        // with the new sub is replaced by Empty for a powered sub, or by the sub's
                        // first ValidTopBoxes entry, and marked as needed.
                        if (Sub.Model == Model.Empty && FirstTime || NeedsSub)
                        {
                            Sub = sm;
                            NeedsSub = false;
                            // Set after the Sub setter has already rebuilt crossover and throw
                            // choices, so that rebuild saw the previous status. The TopBox
                            // reassignment below does see BoxesChanged.
                            Dirty = TuningDataStatus.BoxesChanged;

                            if (!IsValidCombination(TopBox, sm))
                            {
                                TopBox = sm.IsPowered ? SpeakerModels.Empty : ValidTopBoxes[sm][0];
                                NeedsTopBox = true;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Check if we're switching from default to custom
                        if (Sub.Model == Model.Empty && FirstTime && IsValidCombination(TopBox, sm))
                        {
                            // Outside the own container, a sub only fills an empty first-time
                            // default, and only when it pairs with the current top box. NeedsSub
                            // stays true so a box added to the container can still replace it.
                            Sub = sm;
                            NeedsSub = true;
                            Dirty = TuningDataStatus.BoxesChanged;
                        }
                    }
                }
                else
                {
                    // Check for new top box going into the container and is not a default setup
                    if (isContainerOrAlias)
                    {
                        // A top box joining the own container replaces the current one when there
                        // is none, one is still needed, or its Model enum value is greater than
                        // the current one's. If the current sub cannot pair with it, the sub is
                        // cleared and marked as needed.
                        if (TopBox.Model == Model.Empty || NeedsTopBox || em > TopBox.Model)
                        {
                            TopBox = sm;
                            NeedsTopBox = false;
                            Dirty = TuningDataStatus.BoxesChanged;

                            if (!IsValidCombination(sm, Sub))
                            {
                                Sub = SpeakerModels.Empty;
                                NeedsSub = true;
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (TopBox.Model == Model.Empty && IsValidCombination(sm, Sub))
                        {
                            // Outside the own container, a top box only fills an empty slot, and
                            // only when it pairs with the current sub. NeedsTopBox stays true so a
                            // box added to the container can still replace it.
                            TopBox = sm;
                            NeedsTopBox = true;
                            Dirty = TuningDataStatus.BoxesChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only speakers whose parent is a GriddedNodeCollection are handled. The current top box
        /// or sub is replaced only once no speaker of that model remains anywhere in the venue. Its
        /// replacement is the first compatible model still there, or Empty marked as needed. Panel
        /// rows, and downfill for the owning instance, are refreshed after any handled removal.
        /// </summary>
        private void SpeakerRemoved(IVenueItem item)
        {
            // removing a speaker from an array requires a few things to happen, such as 
            // resetting to default display if they removed all speakers from the array at once.
            var iDeviceInfo = item as IBasicDeviceInfo;
            if (iDeviceInfo == null || !SpeakerModel.IsSpeaker(iDeviceInfo.Model))
                return;

            var sm = new SpeakerModel(iDeviceInfo.Model);
            var array = item.Parent as GriddedNodeCollection;

            if (array == null)
                return;

            bool isContainerOrAlias = IsContainerOrAlias(array);
            // arrayModels covers the array that held the speaker; venueModels covers everything
            // under the root collection, and is what decides whether the removed model is really
            // gone.
            var arrayModels = SpeakerArrayHelpers.GetAllModels(array);
            var venueModels = SpeakerArrayHelpers.GetAllModels(NodeCollectionManager.Instance.RootNodeCollection);

            // Subs and top boxes can't be mixed with respect to poweredInput NONE <-> non-NONE
            if (sm.PoweredInput == this.PoweredInput)
            {
                // Watch out for the case where the first of several speakers are removed form the ODM...
                if (sm.IsSub)
                {
                    // Find another sub to set
                    if (Sub == sm && !venueModels.Contains(sm))
                    {
                        // A replacement sub must be powered or list the current top box in
                        // ValidTopBoxes. The first such model in venue order wins.
                        var newSub = venueModels.FirstOrDefault(
                            m => m.IsSub && (m.IsPowered || ValidTopBoxes[m].Contains(TopBox)));
                        if (newSub != null)
                        {
                            Sub = newSub;
                        }
                        else
                        {
                            Sub = SpeakerModels.Empty;
                            NeedsSub = true;
                        }
                        // If no more models in array and it belongs to this tuning data, set defaults
                        if (!arrayModels.Any())
                        {
                            if (isContainerOrAlias)
                            {
                                // When the array is now empty and belongs to this instance,
                                // everything returns to defaults, discarding the replacement just
                                // chosen, and all choice lists are emptied.
                                InitializeData(clearCollections: true);
                            }
                        }
                        // Set after InitializeData, which writes Clean, so an emptied array still
                        // ends as BoxesChanged.
                        Dirty = TuningDataStatus.BoxesChanged;
                    }
                }
                else
                {
                    // Find another top box to set
                    if (TopBox == sm && !venueModels.Contains(sm))
                    {
                        // A replacement top box must be powered or appear in ValidTopBoxes for the
                        // current sub. The ContainsKey test limits a sub missing from the table to
                        // powered top boxes.
                        var newTopBox = venueModels.FirstOrDefault(
                            m => !m.IsSub && (m.IsPowered || ((ValidTopBoxes.ContainsKey(Sub) && ValidTopBoxes[Sub].Contains(m)))));
                        if (newTopBox != null)
                        {
                            TopBox = newTopBox;
                        }
                        else
                        {
                            TopBox = SpeakerModels.Empty;
                            NeedsTopBox = true;
                        }
                        // If no more models in array and it belongs to this tuning data, set defaults
                        if (!arrayModels.Any())
                        {
                            if (isContainerOrAlias)
                            {
                                InitializeData(clearCollections: true);
                            }
                        }
                        Dirty = TuningDataStatus.BoxesChanged;
                    }
                }
            }
            // Runs even when the powered inputs differ, since the removal may still change which
            // panels are needed.
            SetPanelRows();

            if (isContainerOrAlias)
            {
                CheckForDownfill(item);
            }
        }

        #endregion

        /// <summary>
        /// NeedsSubcompact is true for a VT4886 top box or a VT4883 sub. The two counts are
        /// refreshed only after UpdateSpeakerInfo has stored the ISendSpeakerTuning, and are zeroed
        /// when neither model is chosen.
        /// </summary>
        private void CheckForSubcompact()
        {
            NeedsSubcompact = (TopBox == SpeakerModels.VT4886 || Sub == SpeakerModels.VT4883);
            if (_sendSpeakerTuning != null)
            {
                if (NeedsSubcompact)
                {
                    VT4883Count = _sendSpeakerTuning.SpeakerCount(SpeakerModels.VT4883);
                    VT4886Count = _sendSpeakerTuning.SpeakerCount(SpeakerModels.VT4886);
                }
                else
                {
                    VT4883Count = 0;
                    VT4886Count = 0;
                }
            }
        }

        /// <summary>
        /// Derives the family flags and box counts from sendST. UpdateSpeakerInfo runs this after
        /// CheckForSubcompact and before rebuilding crossover and throw choices, which read
        /// everything set here.
        /// </summary>
        public void SetParametersFromBoxTypes(ISendSpeakerTuning sendST)
        {
            int topBoxCountVRX915M = sendST.SpeakerCount(SpeakerModels.VRX915M);
            VRXTopboxCount = sendST.SpeakerCount(SpeakerModels.VRX928LA) + sendST.SpeakerCount(SpeakerModels.VRX932LA_1);
            int vrx915s = sendST.SpeakerCount(SpeakerModels.VRX915S);
            int vrx918s = sendST.SpeakerCount(SpeakerModels.VRX918S);
            // NeedsVRX counts VRX top boxes only (VRX915M, VRX928LA, VRX932LA_1). VRX915S and
            // VRX918S subs affect NeedsBlur below, not NeedsVRX.
            NeedsVRX = (topBoxCountVRX915M + VRXTopboxCount) > 0;
            VTXFTopboxCount = sendST.SpeakerCount(SpeakerModels.VTX_F12) + sendST.SpeakerCount(SpeakerModels.VTX_F15);
            int vtxF18s = sendST.SpeakerCount(SpeakerModels.VTX_F18S);
            NeedsVTX_F = (VTXFTopboxCount + vtxF18s) > 0;
            NeedsMonitor = sendST.IsMonitor;
            NeedsVTX_M20 = (sendST.SpeakerCount(SpeakerModels.VTX_M20) + sendST.SpeakerCount(SpeakerModels.VTX_M22)) > 0;
            NeedsCSX_F35 = (sendST.SpeakerCount(SpeakerModels.CSX_F35_64) + sendST.SpeakerCount(SpeakerModels.CSX_F35_95)) > 0;
            // Needs both a preferences version of 50 and a powered top box or sub; a version of 0,
            // as when no preferences are loaded, leaves it false.
            NeedsDPDAV5 = DPDAVersion == 50 && (TopBox.IsPowered || Sub.IsPowered);
            // Reads the shared static venue list, so it reflects the last UpdateSpeakerInfo call
            // on any instance.
            HasBigSubs = ModelsInVenue.Any(sp => sp.IsBigSub);
            XLTBoxCount = sendST.SpeakerCountXLT();
            BlurTopBoxCount = sendST.SpeakerCountBlur(true);
            int blurSubCount = sendST.SpeakerCountBlur(false);
            var doesNeedBlur = TopBox.IsSpeakerBlur(true) && (BlurTopBoxCount > 0 || blurSubCount > 0);
            // Blur from the top box's own capability needs at least one blur top box or blur sub
            // counted. NeedsBlur is also forced by any VRX box, any VTX_F12, VTX_F15 or VTX_F18S,
            // VTX_M20 or M22, or CSX_F35 model. Example: a single VRX918S sub with no blur top
            // boxes still sets NeedsBlur.
            NeedsBlur = doesNeedBlur || NeedsVRX || (vrx915s + vrx918s) > 0 || NeedsVTX_F || NeedsVTX_M20 || NeedsCSX_F35;
        }

        /// <summary>
        /// Rebuilds throw choices and may reselect the throw, trying subcompact, then VRX, then top
        /// box specific cases. Most branches replace the throw with the first offered choice when
        /// the boxes changed or the throw is no longer offered. Fixed cases set the throw outright
        /// with NeedsThrow false.
        /// </summary>
        private void SetThrowChoices()
        {
            // Captured before any branch assigns Throw, so a suspended Throw action can restore it
            // at the end.
            var oldThrow = Throw;
            ThrowChoices.Clear();
            NeedsThrow = false;

            if (NeedsSubcompact)
            {
                // Only VT4883 boxes counted forces LT with no choice shown. When both counts are
                // zero, none of the three branches applies, leaving the list empty and the throw
                // unchanged.
                if (VT4883Count > 0 && VT4886Count == 0)
                {
                    NeedsThrow = false;
                    Throw = Throw.LT;
                }
                else if (VT4886Count > 0 && VT4883Count > 0)
                {
                    NeedsThrow = true;
                    ThrowChoices.Add(Throw.LT);
                    ThrowChoices.Add(Throw.ST2x);
                    ThrowChoices.Add(Throw.ST3x);

                    // Reselection falls back to LT, except that a current ST becomes ST3x.
                    // Example: with the boxes changed and the throw at ST, ST3x is chosen; from
                    // XLT, LT is chosen.
                    if (Dirty == TuningDataStatus.BoxesChanged || !ThrowChoices.Contains(Throw))
                    {
                        var newThrow = Throw.LT;
                        if (Throw == Throw.ST && newThrow == Throw.LT)
                            newThrow = Throw.ST3x;

                        Throw = newThrow;
                    }
                }
                else if (VT4886Count > 0 && VT4883Count == 0)
                {
                    NeedsThrow = true;
                    ThrowChoices.Add(Throw.LT);
                    // ST1x is offered only when the VT4886 runs without a sub.
                    if (Sub == SpeakerModels.Empty)
                    {
                        ThrowChoices.Add(Throw.ST1x);
                    }
                    ThrowChoices.Add(Throw.ST2x);
                    ThrowChoices.Add(Throw.ST3x);

                    if (Dirty == TuningDataStatus.BoxesChanged || !ThrowChoices.Contains(Throw))
                    {
                        var newThrow = Throw.LT;
                        if (Throw == Throw.ST && newThrow == Throw.LT)
                        {
                            newThrow = Throw.ST3x;
                        }

                        Throw = newThrow;
                    }
                }
            }
            else if (NeedsVRX)
            {
                NeedsThrow = true;

                // With C80, VRX setups get LT-type throws, plus MONITOR and NF for monitors; other
                // crossovers pair each LT size with its ST size. Outside monitor and distributed
                // fill, the size follows VRXTopboxCount: 3 or more gives 3x, 2 gives 2x, and 0 or
                // 1 gives 1x. Example: two VRX928LA boxes at C80 offer only LT2x, so any other
                // throw becomes LT2x.
                if (Crossover == Crossover.C80)
                {
                    if (NeedsMonitor)
                    {
                        ThrowChoices.Add(Throw.MONITOR);
                        ThrowChoices.Add(Throw.LT);
                        ThrowChoices.Add(Throw.NF);
                    }
                    else if (_isDistributedFill)
                    {
                        ThrowChoices.Add(Throw.LT1x);
                        ThrowChoices.Add(Throw.LT2x);
                        ThrowChoices.Add(Throw.LT3x);
                    }
                    else if (VRXTopboxCount >= 3)
                    {
                        ThrowChoices.Add(Throw.LT3x);
                    }
                    else if (VRXTopboxCount == 2)
                    {
                        ThrowChoices.Add(Throw.LT2x);
                    }
                    else
                    {
                        ThrowChoices.Add(Throw.LT1x);
                    }
                }
                else
                {
                    // Any crossover other than C80 is expected to be C2W_STX_VRX or NONE; anything
                    // else is reported through TelnetLog.Assert.
                    TelnetLog.Assert(Crossover == Crossover.C2W_STX_VRX || Crossover == Crossover.NONE);

                    if (NeedsMonitor)
                    {
                        ThrowChoices.Add(Throw.MONITOR);
                        ThrowChoices.Add(Throw.LT);
                        ThrowChoices.Add(Throw.ST);
                    }
                    else if (_isDistributedFill)
                    {
                        ThrowChoices.Add(Throw.LT1x);
                        ThrowChoices.Add(Throw.ST1x);
                        ThrowChoices.Add(Throw.LT2x);
                        ThrowChoices.Add(Throw.ST2x);
                        ThrowChoices.Add(Throw.LT3x);
                        ThrowChoices.Add(Throw.ST3x);
                    }
                    else if (VRXTopboxCount >= 3)
                    {
                        ThrowChoices.Add(Throw.LT3x);
                        ThrowChoices.Add(Throw.ST3x);
                    }
                    else if (VRXTopboxCount == 2)
                    {
                        ThrowChoices.Add(Throw.LT2x);
                        ThrowChoices.Add(Throw.ST2x);
                    }
                    else
                    {
                        ThrowChoices.Add(Throw.LT1x);
                        ThrowChoices.Add(Throw.ST1x);
                    }
                }

                // Every VRX sub-branch adds at least one choice, so index 0 exists here.
                if (Dirty == TuningDataStatus.BoxesChanged || !ThrowChoices.Contains(Throw))
                {
                    Throw = ThrowChoices[0];
                }
            }
            else
            {
                // Reached only when NeedsVRX is false. A VRX915M over a VRX915S or VRX918S sub
                // offers MONITOR, LT and NF.
                if (TopBox.Model == Model.VRX915M &&
                    (Sub.Model == Model.VRX915S || Sub.Model == Model.VRX918S))
                {
                    NeedsThrow = true;
                    ThrowChoices.Add(Throw.MONITOR);
                    ThrowChoices.Add(Throw.LT);
                    ThrowChoices.Add(Throw.NF);
                    if (Dirty == TuningDataStatus.BoxesChanged || !ThrowChoices.Contains(Throw))
                    {
                        Throw = ThrowChoices[0];
                    }
                }
                else if (TopBox.Model == Model.VTX_M20 || TopBox.Model == Model.VTX_M22)
                {
                    // VTX_M20 and VTX_M22 fix the throw to MONITOR without showing a choice.
                    NeedsThrow = false;
                    ThrowChoices.Add(Throw.MONITOR); // for creating downfill exclusions
                    Throw = Throw.MONITOR;
                }            
                else if (TopBox.Model == Model.VTX_F12 || TopBox.Model == Model.VTX_F15)
                {
                    // For VTX_F12 and VTX_F15 monitors, C80 offers MONITOR and NF, and other
                    // crossovers MONITOR only. Non-monitor setups with any F12 or F15 counted fix
                    // ST and return at once, so the suspended-throw restore and the closing
                    // notifications do not run for that case.
                    if (NeedsMonitor)
                    {
                        NeedsThrow = true;

                        if (Crossover == Crossover.C80)
                        {
                            ThrowChoices.Add(Throw.MONITOR);
                            ThrowChoices.Add(Throw.NF);
                        }
                        else
                        {
                            ThrowChoices.Add(Throw.MONITOR);
                        }
                    }
                    else
                    {
                        if (VTXFTopboxCount > 0)
                        {
                            NeedsThrow = false;
                            Throw = Throw.ST;
                            return;
                        }

                        // Reached only with no F12 or F15 counted, offering ST, MONITOR and NF
                        // with ST as the first choice.
                        ThrowChoices.Add(Throw.ST);
                        ThrowChoices.Add(Throw.MONITOR);
                        ThrowChoices.Add(Throw.NF);
                    }
                    if (Dirty == TuningDataStatus.BoxesChanged || !ThrowChoices.Contains(Throw))
                    {
                        Throw = ThrowChoices[0];
                    }
                }
                else if (TopBox.Model == Model.VTX_V20 && ModelsInContainer.Contains(SpeakerModels.VTX_V20))
                {
                    // A VTX_V20 top box offers XLT, LT and ST only when a V20 is in this
                    // container.
                    NeedsThrow = true;
                    ThrowChoices.Add(Throw.XLT);
                    ThrowChoices.Add(Throw.LT);
                    ThrowChoices.Add(Throw.ST);
                    if (Dirty == TuningDataStatus.BoxesChanged || !ThrowChoices.Contains(Throw))
                    {
                        Throw = ThrowChoices[0];
                    }
                }
                else if (NeedsCSX_F35)
                {
                    // Any CSX_F35 model counted fixes the throw to NA; this is checked before the
                    // DPDA and blur cases.
                    NeedsThrow = false;
                    ThrowChoices.Add(Throw.NA);
                    Throw = Throw.NA;
                }
                else if (NeedsDPDAV5 && TopBox.IsPowered && ModelsInContainer.Contains(TopBox))
                {
                    // Under DPDA v5, a powered top box present in this container offers LT and ST.
                    NeedsThrow = true;
                    ThrowChoices.Add(Throw.LT);
                    ThrowChoices.Add(Throw.ST);
                    if (Dirty == TuningDataStatus.BoxesChanged || !ThrowChoices.Contains(Throw))
                    {
                        Throw = ThrowChoices[0];
                    }
                }
                else if (NeedsBlur && BlurTopBoxCount > 0)
                {
                    // With blur and at least one blur top box, XLT is offered only when XLT boxes
                    // are counted, and reselection prefers XLT in that case, otherwise LT.
                    // Example: XLTBoxCount 0 with throw XLT means XLT is not offered, so LT is
                    // chosen.
                    NeedsThrow = true;
                    if (XLTBoxCount > 0)
                    {
                        ThrowChoices.Add(Throw.XLT);
                    }
                    ThrowChoices.Add(Throw.LT);
                    ThrowChoices.Add(Throw.ST);

                    if (Dirty == TuningDataStatus.BoxesChanged || !ThrowChoices.Contains(Throw))
                    {
                        Throw = (XLTBoxCount > 0) ? Throw.XLT : Throw.LT;
                    }
                }
                else
                {
                    // All other combinations hide the throw and set NA.
                    NeedsThrow = false;
                    Throw = Throw.NA;
                }
            }

            // While Throw actions are suspended, the throw from before this call is put back
            // through the setter, which may rebuild crossover choices again. The Dirty setter
            // ignores writes during the same time.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Throw))
            {
                Throw = oldThrow;
            }

            // Raised on every path that reaches here, so views pick up the rebuilt list and the
            // final throw.
            this.OnPropertyChanged(data => data.ThrowChoices);
            this.OnPropertyChanged(data => data.Throw);
        }

        /// <summary>
        /// Downfill is needed when the array holding item mixes VT4887, VT4887A or VT4886 with any
        /// of VT4889, VT4889_M4, VT4888 or a VTX_V25 variant. It is also needed when VT4887ADP_DA
        /// shares the array with VT4889ADP_DA or VT4888DP_DA. The flag is overwritten on each call,
        /// so it reflects the array of the last added or removed speaker in the own container.
        /// </summary>
        private void CheckForDownfill(IVenueItem item)
        {
            var array = item.Parent as GriddedNodeCollection;
            var arrayModels = SpeakerArrayHelpers.GetAllModels(array);
            bool needsDownfill = false;

            if (arrayModels.Contains(SpeakerModels.VT4887)
                || arrayModels.Contains(SpeakerModels.VT4887A)
                || arrayModels.Contains(SpeakerModels.VT4886))
            {
                if (arrayModels.Contains(SpeakerModels.VT4889)
                    || arrayModels.Contains(SpeakerModels.VT4889_M4)
                    || arrayModels.Contains(SpeakerModels.VT4888)
                    || arrayModels.Contains(SpeakerModels.VTX_V25)
                    || arrayModels.Contains(SpeakerModels.VTX_V25_CS)
                    || arrayModels.Contains(SpeakerModels.VTX_V25_II)
                    || arrayModels.Contains(SpeakerModels.VTX_V25_II_CS))
                {
                    needsDownfill = true;
                }
            }

            if (arrayModels.Contains(SpeakerModels.VT4887ADP_DA))
            {
                if (arrayModels.Contains(SpeakerModels.VT4889ADP_DA)
                    || arrayModels.Contains(SpeakerModels.VT4888DP_DA))
                {
                    needsDownfill = true;
                }
            }

            NeedsDownfill = needsDownfill;
        }

        /// <summary>
        /// The integer is cast straight to Cardioid, so only the enum members with values 0 and 1
        /// can result. 1 needs a CSX_F35 top box over a VTX_F18S sub with rear-firing speakers
        /// present. The assignment goes through the Cardioid setter, which marks storage dirty when
        /// the value changes.
        /// </summary>
        private void CheckForCardioid(ISendSpeakerTuning sendST)
        {
            int cardVal = ((TopBox.Model == Model.CSX_F35_64 || TopBox.Model == Model.CSX_F35_95) && Sub.Model == Model.VTX_F18S && sendST.HasRearFiringSpeakers ? 1 : 0);
            Cardioid = (Cardioid)cardVal;
        }

        // This has to do with boxing speakers so that they play together properly
        public void UpdateSpeakerInfo(ISendSpeakerTuning sendST, IHaveICircuits haveCkts)
        {
            // Stored so CheckForSubcompact can also read counts on later top box or sub changes.
            _sendSpeakerTuning = sendST;

            // Replaces the shared static venue list seen by every instance.
            ModelsInVenue = SpeakerArrayHelpers.GetAllModels(NodeCollectionManager.Instance.RootNodeCollection);
            ModelsInContainer = SpeakerArrayHelpers.GetAllModels(haveCkts);

            if (TeltaNexApplication.PMPreferences != null)
            {
                DPDAVersion = TeltaNexApplication.PMPreferences.DPDAVersion;
            }

            // One compression-suspension model in the container is enough to set it.
            IsCompressionSuspension = ModelsInContainer.Any(m => m.IsCompressionSuspension);

            // SetupTopBox filters against the current sub, and SetupSub filters against the top
            // box just chosen, so this order decides which side is kept when the two disagree.
            SetupTopBox();
            SetupSub();

            // Used to see if the tuning data was initialized to default values. This prevents us from random reassigning
            // tuning data to array from dispatches
            FirstTime = false;

            // The remaining steps run in dependency order. Subcompact counts come first, then
            // family flags and counts, then crossover choices that read them. Downfill choices
            // follow, then throw choices that read the chosen crossover, and cardioid last.
            CheckForSubcompact();
            SetParametersFromBoxTypes(sendST);
            SetCrossoverChoices();
            if (NeedsDownfill)
            {
                SetDownfillChoices();
            }
            SetThrowChoices();
            CheckForCardioid(sendST);
        }

        /// <summary>
        /// Reports true while the boxes have changed or UpdateSpeakerInfo has not yet run.
        /// Assigning any value, true or false, resets Dirty to Clean, unless Throw actions are
        /// suspended, and clears FirstTime.
        /// </summary>
        public bool GenericStatus
        {
            get
            {
                return Dirty == TuningDataStatus.BoxesChanged || FirstTime;
            }

            set
            {
                Dirty = TuningDataStatus.Clean;
                FirstTime = false;
            }
        }

        /// <summary>
        /// Offers models that are not subs, share this instance's powered input and pair with the
        /// current sub. Container models come first, then venue models, then the sub's
        /// ValidTopBoxes list. The current top box is kept if it is offered and not Empty;
        /// otherwise the first choice is taken.
        /// </summary>
        private void SetupTopBox()
        {
            // The same filter is applied to container and venue models; both lists are built
            // before either is used.
            var compatableModels = ModelsInContainer.Where(m => !m.IsSub && m.PoweredInput == this.PoweredInput && IsValidCombination(m, Sub)).ToList();
            var compatableModelsV = ModelsInVenue.Where(m => !m.IsSub && m.PoweredInput == this.PoweredInput && IsValidCombination(m, Sub)).ToList();

            TopBoxChoices.Clear();

            // All is true for an empty container too. So an empty container, or one holding only
            // big subs, gets VT4886 as the first choice whenever the venue holds both VT4886 and
            // VT4883.
            if (ModelsInContainer.All(m => m.IsBigSub))
            {
                if (ModelsInVenue.Any(m => m.Model == Model.VT4886) && ModelsInVenue.Any(m => m.Model == Model.VT4883))
                {
                    TopBoxChoices.Add(SpeakerModels.VT4886);
                }
            }

            // Check for dpds in an alias situation
            if (compatableModels.Find(m => m.IsTopboxDownfillCompatible) != null)
            {
                // Remove the dpss
                var subs = compatableModels.FindAll(m => m.IsDownfill);
                // When any compatible top box is downfill compatible, models flagged IsDownfill
                // are dropped from the container candidates.
                foreach (var sub in subs)
                {
                    compatableModels.Remove(sub);
                }
            }

            // Show the models from this container first, then those from the venue
            if (compatableModels.Count > 0)
            {
                // Container candidates follow any VT4886 already placed, so VT4886 stays first and
                // becomes the default.
                compatableModels.ForEach(sp => TopBoxChoices.Add(sp));
            }
            else if (compatableModelsV.Count > 0)
            {
                compatableModelsV.ForEach(sp => TopBoxChoices.Add(sp));
            }
            else if (TopBoxChoices.Count == 0)
            {
                // default to Sub valid combinations
                var validTopBoxesV = new List<SpeakerModel>(ValidTopBoxes[Sub]);
                // The table fallback only runs with an empty list, so it is skipped once VT4886
                // was added. Empty is removed so it is never offered as a top box.
                if (validTopBoxesV.Contains(SpeakerModels.Empty))
                {
                    validTopBoxesV.Remove(SpeakerModels.Empty);
                }
                validTopBoxesV.ForEach(sp => TopBoxChoices.Add(sp));
            }

            // With no choice at all, the condition is reported through TelnetLog.Assert, and the
            // top box is forced to VTX_V25, hidden and marked as not needed.
            if (TopBoxChoices.Count == 0)
            {
                TelnetLog.Assert(false);
                TopBox = SpeakerModels.VTX_V25;
                TopBoxVisibility = Visibility.Collapsed;
                NeedsTopBox = false;
                return;
            }

            if (TopBox.Model == Model.Empty || !TopBoxChoices.Contains(TopBox))
            {
                TopBox = TopBoxChoices[0];
            }
            // Whenever a choice exists, the top box panel is shown and NeedsTopBox is set true.
            TopBoxVisibility = Visibility.Visible;
            NeedsTopBox = true;
        }

        /// <summary>
        /// Offers subs that share the powered input, preferring container subs that pair with the
        /// top box SetupTopBox just chose, then venue subs. A VT4886 top box with no such container
        /// sub instead takes the container's subs accepted by IsValidSubcompactSub.
        /// </summary>
        private void SetupSub()
        {
            // Need to filter out incompatible models if there are more than given by the speaker toggles
            var compatableModels = ModelsInContainer.Where(m => m.IsSub && m.PoweredInput == this.PoweredInput && IsValidCombination(TopBox, m)).ToList();
            var compatableModelsV = ModelsInVenue.Where(m => m.IsSub && m.PoweredInput == this.PoweredInput && IsValidCombination(TopBox, m)).ToList();
            var compatableModelsS = ModelsInContainer.Where(m => m.IsSub && m.PoweredInput == this.PoweredInput && IsValidSubcompactSub(m)).ToList();

            // Example: a VT4886 top box in a container holding only VTX_S28 subs, with no valid
            // pairing in the table, is offered VTX_S28 through this branch.
            if ((TopBox == SpeakerModels.VT4886) && compatableModels.Count == 0 && compatableModelsS.Count > 0)
            {
                SubChoices.Clear();
                compatableModelsS.ForEach(sp => SubChoices.Add(sp));
            }
            else if (compatableModels.Count > 0)
            {
                SubChoices.Clear();
                compatableModels.ForEach(sp => SubChoices.Add(sp));
            }
            else if (compatableModelsV.Count > 0)
            {
                // Only the venue fallback appends Empty, letting the array run without a sub.
                compatableModelsV.Add(SpeakerModels.Empty);
                SubChoices.Clear();
                compatableModelsV.ForEach(sp => SubChoices.Add(sp));
            }
            else
            {
                // With no candidate, the sub panel is hidden and marked as not needed, and the
                // current sub is left unchanged.
                SubChoices.Clear();
                SubVisibility = Visibility.Collapsed;
                NeedsSub = false;
                return;
            }
            SubVisibility = Visibility.Visible;

            // A sub that is not offered becomes the first choice. An offered Empty sub is also
            // replaced on first-time setup, so the default picks a real sub.
            if (!SubChoices.Contains(this.Sub))
            {
                Sub = SubChoices[0];
            }
            else if (Sub.Model == Model.Empty && FirstTime)
            {
                Sub = SubChoices[0];
            }
        }

        /// <summary>
        /// Copies through the public setters, so each assignment runs its recomputation. The top
        /// box and sub rebuild crossover and throw choices, and the later Crossover and Throw
        /// assignments override whatever those rebuilds chose. Crossover, throw, cardioid and
        /// downfill changes mark storage dirty; DPDAVersion is copied directly.
        /// </summary>
        public void CopyAliasData(SpeakerTuningData data)
        {
            TopBox = data.TopBox;
            Sub = data.Sub;
            Crossover = data.Crossover;
            Throw = data.Throw;
            Cardioid = data.Cardioid;
            PoweredInput = data.PoweredInput;
            Downfill = data.Downfill;
            SmallboxMode = data.SmallboxMode;
            DPDAVersion = data.DPDAVersion;
        }

        /// <summary>
        /// Compares the eight selection values. The DPDA version counts only when this instance's
        /// top box or sub is a DPDA model, since SameDPDAVersion checks this side only.
        /// </summary>
        public override bool Equals(object obj)
        {
            var td = obj as SpeakerTuningData;

            if (td == null) return false;

            return td.TopBox == TopBox && 
                   td.Sub == Sub && 
                   td.Crossover == Crossover && 
                   td.Throw == Throw && 
                   td.Cardioid == Cardioid && 
                   td.PoweredInput == PoweredInput && 
                   td.Downfill == Downfill &&
                   td.SmallboxMode == SmallboxMode &&
                   this.SameDPDAVersion(td.DPDAVersion, this.DPDAVersion);
        }

        // techically MK3's are not DPDA's, but we'll assume we won't mix fairings from both (that'd be bad)
        private bool SameDPDAVersion(byte versionA, byte versionB)
        {
            if (!TopBox.IsDPDA && !Sub.IsDPDA)
            {
                return true;
            }

            return versionA == versionB;
        }

        /// <summary>
        /// Uses only top box, sub and crossover, all of which Equals also compares, so equal
        /// instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return TopBox.GetHashCode() ^ Sub.GetHashCode() ^ (int)Crossover;
        }

        /// <summary>
        /// Formats as top box, slash, sub, colon, crossover.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}/{1}:{2}", TopBox, Sub, Crossover); 
        }

        # endregion

        #region XmlSerialization

        /// <summary>
        /// Writes the element built by ToXml() to the given writer.
        /// </summary>
        public void ToXml(XmlTextWriter w)
        {
            XElement r = ToXml();
            r.WriteTo(w);
        }

        /// <summary>
        /// Models are written as their GetHashCode integers and read back through the SpeakerModel
        /// integer constructor in FromXml, so those two must stay in step. The throw and cardioid
        /// attributes are named SubcompactThrow and SubcompactCardioidConfig for every model
        /// family. CrossoverInfo is written only when it is non-empty.
        /// </summary>
        public XElement ToXml()
        {
            XElement r = new XElement("SpeakerTuningData");

            r.Add(new XAttribute("PoweredInput", this.PoweredInput.ToString()));
            r.Add(new XAttribute("TopBox", TopBox.GetHashCode()));
            r.Add(new XAttribute("Sub", Sub.GetHashCode()));
            r.Add(new XAttribute("Crossover", Crossover.ToString()));
            r.Add(new XAttribute("SubcompactThrow", Throw.ToString()));
            r.Add(new XAttribute("SubcompactCardioidConfig", Cardioid.ToString()));
            r.Add(new XAttribute("Downfill", Downfill.ToString()));
            r.Add(new XAttribute("SmallboxMode", SmallboxMode.ToString()));
            r.Add(new XAttribute("NeedsTopBox", NeedsTopBox.ToString()));
            r.Add(new XAttribute("NeedsSub", NeedsSub.ToString()));
            r.Add(new XAttribute("FirstTime", FirstTime.ToString()));
            if (!string.IsNullOrEmpty(CrossoverInfo))
            {
                r.Add(new XAttribute("CrossoverInfo", CrossoverInfo));
            }

            return r;
        }

        /// <summary>
        /// Assigns through the setters in a fixed order. Powered input comes first because
        /// crossover choices read it, then top box and sub, which rebuild crossover and throw
        /// choices. Throw, cardioid and crossover follow, with crossover after throw so the stored
        /// crossover overrides any reset made by the throw setter. SmallboxMode is set after the
        /// crossover, so crossover choices were built with the previous mode.
        /// </summary>
        public void FromXml(XElement r)
        {
            var attribute = r.Attribute("PoweredInput");
            PoweredInput = SpeakerModel.ParsePoweredInput(attribute.Value);
            attribute = r.Attribute("TopBox");
            TopBox = new SpeakerModel(Convert.ToInt32(attribute.Value));
            attribute = r.Attribute("Sub");
            Sub = new SpeakerModel(Convert.ToInt32(attribute.Value));
            attribute = r.Attribute("SubcompactThrow");
            Throw = (Throw)Enum.Parse(typeof(Throw), attribute.Value);
            attribute = r.Attribute("SubcompactCardioidConfig");
            Cardioid = (Cardioid)Enum.Parse(typeof(Cardioid), attribute.Value);
            attribute = r.Attribute("Crossover");
            Crossover = (Crossover)Enum.Parse(typeof(Crossover), attribute.Value);
            attribute = r.Attribute("Downfill");
            // Downfill, SmallboxMode, FirstTime and CrossoverInfo may be absent and then keep
            // their current values. The other attributes are read without a presence check.
            if (attribute != null)
                Downfill = (Downfill)Enum.Parse(typeof(Downfill), attribute.Value);
            attribute = r.Attribute("SmallboxMode");
            if (attribute != null)
                SmallboxMode = (SmallboxModes)Enum.Parse(typeof(SmallboxModes), attribute.Value);
            attribute = r.Attribute("NeedsTopBox");
            NeedsTopBox = Convert.ToBoolean(attribute.Value);
            attribute = r.Attribute("NeedsSub");
            NeedsSub = Convert.ToBoolean(attribute.Value);
            attribute = r.Attribute("FirstTime");
            if (attribute != null)
                FirstTime = Convert.ToBoolean(attribute.Value);
            attribute = r.Attribute("CrossoverInfo");
            // Set last, so stored text replaces whatever SetCrossoverInfo produced during the
            // crossover assignment.
            if (attribute != null)
                CrossoverInfo = attribute.Value;
        }

        # endregion
    }
}
