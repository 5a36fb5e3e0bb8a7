/*
 * Builds and owns what one circuit cell shows on a canvas, and rebuilds it each time the chosen
 * indication changes. Size and canvas position are bound to CircuitControlParameters, and Content
 * is bound to CircuitContent, so each builder only assigns CircuitContent and then raises
 * PropertyChanged. Most builders gather state variables for one bandpass index across every
 * circuit in Parameters.Circuits. They wrap those variables in view models that stay in
 * AttachedViewModels until Dispose, and they layer one shared BandpassContainer on top. Some
 * indications also bind Visibility to whether all nodes feeding the cell are offline; node online
 * and offline events refresh that value, and mode-change messages set Visibility directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Components;
using Components.ViewModels;
using Components.Views;
using Foundation;
using Foundation.Enumerations;
using Foundation.Extensions;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Controls;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using PMComponents.Views;
using PMControls.ViewModels;
using PMControls.Views;
using Utilities;
using Utilities.Converters;
using HouseOrientation = TELTANEX.VALRIBEX.Storage.HouseOrientation;
using IQSubrangedModel = Foundation.Interfaces.IQSubrangedModel;
using QMeterModel = Components.QMeterModel;
using QMeterViewModel = Components.QMeterViewModel;
using QSubrangedViewModel = Components.QSubrangedViewModel;
using DiscreteItem = Components.ViewModels.DiscreteItem;

namespace PMComponents
{
    /// <summary>
    /// Implements IHandleModeChanged so the state machine delivers mode messages to Handle for the
    /// three modes subscribed in the constructor. ISimpleSelectable supplies Select and Unselect,
    /// and INotifyPropertyChanged drives the Content and Visibility bindings set up on this control
    /// itself.
    /// </summary>
    public class CircuitContainerControl : UserControl, IDisposable, INotifyPropertyChanged, ISimpleSelectable, 
        IHandleModeChanged<IModeChangedMessage>
    {
        #region Members

        /// <summary>
        /// Caps the Viewbox around thermal and headroom value labels, so the scaled text never
        /// grows wider than 268 units however wide the column is.
        /// </summary>
        private const int MaximumVoltageLabelWidth = 268;
        /// <summary>
        /// Fallback font size returned by the font-size helpers when the bandpass list is empty or
        /// the first bandpass type is not listed.
        /// </summary>
        public const int DefaultFontSize = 72;
        /// <summary>
        /// Used as the thickness of the gray circuit border and subtracted twice from the usable
        /// size, so a 300-wide cell leaves 276 for its columns.
        /// </summary>
        public const double CircuitMargin = 12.0;
        /// <summary>
        /// Horizontal gap placed on each side of every column, so each column loses twice this
        /// value (8) from its share of the width.
        /// </summary>
        public const double CircuitPadding = 4.0;
        /// <summary>
        /// Lower bound assigned to the Minimum of every meter and subranged view model built here.
        /// </summary>
        private const double MinimumMeterRange = -40.0;
        /// <summary>
        /// Background of the level meter; in output mode it is the wider meter of the pair.
        /// </summary>
        private readonly Color _nonGrMeterBackground = Colors.Black;
        /// <summary>
        /// Background of the meter built with isGainReduction true in output mode.
        /// </summary>
        private readonly Color _grMeterBackground = Colors.Red;
        /// <summary>
        /// Foreground of the single meter per column in input mode.
        /// </summary>
        private readonly Color _inputMeterForeground = Colors.Lime;
        private readonly Color _outputGrMeterForeground = Colors.Black;
        private readonly Color _outputNonGrMeterForeground = Colors.Blue;

        /// <summary>
        /// One instance is reused by every builder: each Initialize or InitializeTestMode call
        /// reconfigures it and returns the same object. BandpassChanged forwards to it, so handlers
        /// must be added before Dispose sets it to null.
        /// </summary>
        protected BandpassContainer BandpassContainer;

        /// <summary>
        /// Collects every view model this control builds or hands to helpers, which receive it by
        /// ref. Entries are added on each rebuild and are disposed and cleared only in Dispose.
        /// </summary>
        private List<QViewModel> _attachedViewModels;
        /// <summary>
        /// Either assigned through CircuitDisplayMap or created lazily by CreateMapControlPanel
        /// when the meter-map path builds its own map; disposed in Dispose.
        /// </summary>
        private CircuitDisplayArgs _circuitDisplayMap;
        /// <summary>
        /// Defaults to Diagonal when no view model or model is given. With _isGsoe set, Left gives
        /// labels and meter scales a different rotation than any other value.
        /// </summary>
        private readonly HouseOrientation _associatedRackOrientation;
        /// <summary>
        /// Copied from IsStackedOnEnd; when true, text is rotated by 90 degrees and meter scales
        /// use relative placements instead of Left and Right.
        /// </summary>
        private readonly bool _isGsoe;
        /// <summary>
        /// Queried by UpdateVisibility and by the meter builders for the gain-reduction meter type.
        /// </summary>
        private readonly IStateMachine _stateMachine;

        #endregion

        #region Construction

        /// <summary>
        /// Order matters here: Parameters must be set before the bindings that read
        /// Parameters.Location, and the state machine must be resolved before the mode
        /// subscriptions at the end.
        /// </summary>
        public CircuitContainerControl(CircuitControlParameters parameters, ICircuitableContainerViewModel vm,
            IStateMachine stateMachine)
        {
            // This value is replaced a few lines below by the service locator's instance, which is
            // the one later subscribed and queried.
            _stateMachine = stateMachine;
            BandpassContainer = new BandpassContainer();

            _associatedRackOrientation = HouseOrientation.Diagonal;
            // The guard checks vm.Model but then reads vm.CircuitGridModel. A null vm is still
            // stored in ContainerVM, and the builders that dereference ContainerVM depend on it.
            if (vm != null && vm.Model != null)
            {
                _associatedRackOrientation = vm.CircuitGridModel.AssociatedRackOrientation;
                _isGsoe = vm.CircuitGridModel.IsStackedOnEnd;
            }
            Parameters = parameters;
            _attachedViewModels = new List<QViewModel>();
            _stateMachine = ServiceLocator.Instance.GetService<IStateMachine>();
            // Makes this control its own data context, so bindings written without a Source
            // resolve against its properties.
            DataContext = this;
            // Width, Height and canvas Left and Top follow Parameters and Parameters.Location, so
            // moving or resizing the parameters repositions the control without a rebuild.
            SetBinding(WidthProperty, new Binding("Width") { Source = Parameters });
            SetBinding(HeightProperty, new Binding("Height") { Source = Parameters });
            SetBinding(Canvas.LeftProperty, new Binding("X") { Source = Parameters.Location });
            SetBinding(Canvas.TopProperty, new Binding("Y") { Source = Parameters.Location });
            // Content tracks CircuitContent only through this binding, so every rebuild must raise
            // PropertyChanged("CircuitContent") or the old tree stays on screen.
            SetBinding(ContentProperty, new Binding("CircuitContent") { Source = this });

            ContainerVM = vm;
            // Both node events go to one handler. They are removed again in Dispose; while
            // attached, the NodeCollectionManager instance holds a reference to this control.
            NodeCollectionManager.Instance.NodeOffline += Instance_NodeOnlineStatusChanged;
            NodeCollectionManager.Instance.NodeOnline += Instance_NodeOnlineStatusChanged;
			
            // Subscribing to Setup, Execute and Test routes each change among these modes to
            // Handle, which recomputes Visibility.
            _stateMachine.Subscribe(this, PMDeviceMode.Setup);
            _stateMachine.Subscribe(this, PMDeviceMode.Execute);
            _stateMachine.Subscribe(this, PMDeviceMode.Test);
        }

        /// <summary>
        /// Releases in this order: the display map, the shared bandpass container, the current
        /// content if disposable, every attached view model, the node event handlers, and finally
        /// Parameters.
        /// </summary>
        public void Dispose()
        {
            if (_circuitDisplayMap != null)
            {
                _circuitDisplayMap.Dispose();
                _circuitDisplayMap = null;
            }

            if (BandpassContainer != null)
            {
                BandpassContainer.Dispose();
                BandpassContainer = null;
            }

            if (CircuitContent is IDisposable)
            {
                (CircuitContent as IDisposable).Dispose();
            }

            // Each view model is disposed and the list is cleared but kept, so the field stays
            // non-null after Dispose.
            if (_attachedViewModels != null && _attachedViewModels.Count > 0)
            {
                _attachedViewModels.ForEach(vm => vm.Dispose());
                _attachedViewModels.Clear();
            }
            NodeCollectionManager.Instance.NodeOffline -= Instance_NodeOnlineStatusChanged;
            NodeCollectionManager.Instance.NodeOnline -= Instance_NodeOnlineStatusChanged;
            Parameters.Dispose();
        }

        /// <summary>
        /// Ignores which node changed and raises a change for ContainedRunShowNodesOffline. That
        /// makes the Visibility binding created by CreateControlVisibilityBinding re-evaluate
        /// against every tracked address.
        /// </summary>
        private void Instance_NodeOnlineStatusChanged(IDetectedNode node)
        {
            OnPropertyChanged("ContainedRunShowNodesOffline");
        }
        #endregion

        #region Properties

        public CircuitControlParameters Parameters { get; protected set; }
        /// <summary>
        /// Set only by the GenerateCircuitContent overloads; null when the indication has no
        /// builder.
        /// </summary>
        public FrameworkElement CircuitContent { get; protected set; }
        public ICircuitableContainerViewModel ContainerVM { get; set;}
        /// <summary>
        /// Becomes true the first time DisplayNoAssociation runs and is never set back to false
        /// here.
        /// </summary>
        public bool IsUsingViewbox { get; private set; }
        /// <summary>
        /// Chooses the builder in GenerateCircuitContent and the monitor parameter in
        /// GetStateVariableForChannel and GetSecondaryStateVariableForChannel, so it must be set
        /// before content is built.
        /// </summary>
        public CircuitIndications CircuitDisplay { get; set; }

        /// <summary>
        /// For a PMSpeakerArrayViewModel, returns the inverse of its stacked-on-end transform so
        /// content can undo that rotation. The as cast yields null if the inverse is not a
        /// MatrixTransform. Every other container gets the identity transform.
        /// </summary>
        public Transform ApplyInverseTransform
        {
            get
            {
                if (ContainerVM is PMSpeakerArrayViewModel)
                {
                    var arrayVM = ContainerVM as PMSpeakerArrayViewModel;
                    return arrayVM.StackedOnEndTransform.Inverse as MatrixTransform;
                }
                return Transform.Identity;
            }
        }

        /// <summary>
        /// Forwards subscriptions to the shared BandpassContainer instead of storing them here.
        /// </summary>
        public event BandpassSelectionChangedEvent BandpassChanged
        {
            add { BandpassContainer.ContainerBandpassChanged += value; }
            remove { BandpassContainer.ContainerBandpassChanged -= value; }
        }

        /// <summary>
        /// Always the origin, because the control's placement on the canvas comes from the
        /// Canvas.Left and Canvas.Top bindings, not from this value.
        /// </summary>
        public Point Location
        {
            get { return new Point(0.0, 0.0); }
        }

        /// <summary>
        /// Built from Width and Height, which are bound to Parameters.
        /// </summary>
        public Size Size
        {
            get { return new Size(Width, Height); }
        }

        public CircuitDisplayArgs CircuitDisplayMap
        {
            get { return _circuitDisplayMap; }
            // Stores the map, copies its Indications into CircuitDisplay and builds meter content
            // from its MeterMap. A null value throws on the Indications read.
            // GenerateCircuitContent asserts InternalMeterOverlay, so the args are expected to
            // carry that indication.
            set
            {
                _circuitDisplayMap = value;
                CircuitDisplay = _circuitDisplayMap.Indications;
                GenerateCircuitContent(_circuitDisplayMap.MeterMap);
            }
        }

        public List<QViewModel> AttachedViewModels
        {
            get { return _attachedViewModels; }
        }

        /// <summary>
        /// Filled by callers for the delay and array-volume helpers, which receive this control.
        /// </summary>
        public List<IStateVariableItem> CoarseDelayStateVariableList { get; set; }
        public List<IStateVariableItem> ArrayVolumeControlSVs { get; set; }
        /// <summary>
        /// Read directly by CreateAESTrimsControl, where its Count is taken, so it must be non-null
        /// before the AesTrims indication is built.
        /// </summary>
        public List<IStateVariableItem> AESTrimsControlSVs { get; set; }
        /// <summary>
        /// The node addresses collected by the last builder that called
        /// CreateControlVisibilityBinding.
        /// </summary>
        private List<ushort> ContainedRunShowNodeAddresses { get; set; }

        /// <summary>
        /// True only if every tracked address resolves to no node or to an offline node. Example:
        /// addresses {5, 7} with node 5 online gives false. An empty list gives true, because All
        /// holds for no elements. With no list, the result is false.
        /// </summary>
        public bool ContainedRunShowNodesOffline
        {
            get
            {
                if (ContainedRunShowNodeAddresses != null)
                {
                    return ContainedRunShowNodeAddresses.Select(addr => (NodeCollectionManager.Instance
                        .GetNodeByAddress(addr))).All(n => n == null || !n.Online);
                }

                return false;
            }
        }

        public Dictionary<int, List<IStateVariableItem>> FineDelayOrAttenuationSVs { get; set; }

        /// <summary>
        /// Fixed at 1 for this control.
        /// </summary>
        public int SurfaceScale
        {
            get { return 1; }
        }
        #endregion

        #region Display Method

        /// <summary>
        /// Execute is tested first, so if Execute and another mode are both active the control is
        /// shown. In none of the three modes, Visibility is left unchanged. A direct assignment
        /// here takes the place of any Visibility binding set by CreateControlVisibilityBinding.
        /// </summary>
        public void UpdateVisibility()
        {
            if (_stateMachine.IsInMode(PMDeviceMode.Execute))
            {
                Visibility = Visibility.Visible;
            }
            else if (_stateMachine.IsInMode(PMDeviceMode.Setup) || _stateMachine.IsInMode(PMDeviceMode.Test))
            {
                Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Used only by the CircuitDisplayMap setter. It builds meters into the supplied map, so
        /// CreateMapControlPanel does not create a second map.
        /// </summary>
        private void GenerateCircuitContent(QMeterMapViewModel meterMap)
        {
            TelnetLog.Assert(CircuitDisplay == CircuitIndications.InternalMeterOverlay);

            var numberOfControls = Parameters.NumberOfBandpasses;
            CircuitContent = CreateMeterControls(numberOfControls, meterMap);
            OnPropertyChanged("CircuitContent");
        }

        /// <summary>
        /// Public entry point: set the indication first, because the builder switch and the
        /// state-variable lookups both read CircuitDisplay.
        /// </summary>
        public void SetCircuitDisplayAndGenCircuitContent(CircuitIndications indication)
        {
            CircuitDisplay = indication;
            GenerateCircuitContent(_associatedRackOrientation);
        }

        /// <summary>
        /// Dispatches on CircuitDisplay to one builder and then raises the change that swaps
        /// Content. Width and height come from Parameters on each call, so a resize needs a rebuild
        /// to reach the built elements.
        /// </summary>
        private void GenerateCircuitContent(HouseOrientation associatedRackOrientation)
        {
            var numberOfControls = Parameters.NumberOfBandpasses;
            var height = Parameters.Height;
            var width = Parameters.Width;

            switch (CircuitDisplay)
            {
                // Both overlay kinds pass no map, so in the meter-map path CreateMapControlPanel
                // creates one and records it in _circuitDisplayMap.
                case CircuitIndications.MeterOverlay:
                case CircuitIndications.InternalMeterOverlay:
                    CircuitContent = CreateMeterControls(numberOfControls, null);
                    break;
                case CircuitIndications.Bandpasses:
                    CircuitContent = CreateBandpassControls(numberOfControls, height, width);
                    break;
                // Both test-mode indications use the same builder; the indication itself is passed
                // on to the bandpass container.
                case CircuitIndications.TestMode:
                case CircuitIndications.TestModeBlink:
                    CircuitContent = CreateTestModeControls(numberOfControls, height, width);
                    break;
                // Uses the test-mode initializer with its flag set to true and the Null indication
                // instead of CircuitDisplay.
                case CircuitIndications.NonMutingSubMode:
                    CircuitContent = CreateNonMutingSubModeControls(numberOfControls, height, width);
                    break;
                // Gets the rack orientation stored in the constructor, passed through by
                // SetCircuitDisplayAndGenCircuitContent.
                case CircuitIndications.InputSource:
                    CircuitContent = CreateInputSourceSelectors(associatedRackOrientation);
                    break;
                // The three delay indications differ only in the unit string handed to the helper.
                case CircuitIndications.DelayMs:
                    CircuitContent = CreateDelayControl("ms", height, width); ;
                    break;
                case CircuitIndications.DelayFt:
                    CircuitContent = CreateDelayControl("ft", height, width); ;
                    break;
                case CircuitIndications.DelayM:
                    CircuitContent = CreateDelayControl("m", height, width); ;
                    break;
                // These builders draw a border CircuitMargin thick on each side, so their columns
                // get the width less 24. Example: 300 becomes 276, and three columns then share 92
                // each.
                case CircuitIndications.LoadStatus:
                    width -= (CircuitMargin * 2.0);
                    CircuitContent = CreateLoadStatusControls(numberOfControls, height, width); ;
                    break;
                case CircuitIndications.HFHeadroom:
                // Four indications share one builder; it later picks a subranged label for the two
                // AmpTemp values and a bar meter for the two headroom values.
                case CircuitIndications.AmpTemp2:
                case CircuitIndications.LFHeadroom:
                case CircuitIndications.AmpTemp1:
                    width -= (CircuitMargin * 2.0);
                    CircuitContent = CreateThermalOrAcControls(numberOfControls, height, width);
                    break;
                case CircuitIndications.SystemHealth:
                    width -= (CircuitMargin * 2.0);
                    CircuitContent = CreateSystemHealthControls(numberOfControls, height, width); 
                    break;
                // This and the following helper-backed builders get the full width, because their
                // helpers size their own borders.
                case CircuitIndications.InputAttenuation:
                    CircuitContent = CreateInputAttenuationControls(height, width);
                    break;
                case CircuitIndications.SpeakerTuning:
                    CircuitContent = CreateSpeakerTuningControls(height, width);
                    break;
                case CircuitIndications.ArrayVolume:
                    CircuitContent = CreateArrayVolumeControl(height, width);
                    break;
                case CircuitIndications.ArrayLevelAndShading:
                    CircuitContent = CreateArrayLevelAndShadingControl(height, width);
                    break;
                case CircuitIndications.InputPriority:
                    width -= (CircuitMargin * 2.0);
                    CircuitContent = CreateInputPriorityControls(numberOfControls, height, width);
                    break;
                case CircuitIndications.AesStatus:
                    width -= (CircuitMargin * 2.0);
                    CircuitContent = CreateAESStatusControls(numberOfControls, height, width);
                    break;
                case CircuitIndications.AesTrims:
                    CircuitContent = CreateAESTrimsControl(numberOfControls, height, width);
                    break;
                // Any indication without a case clears the cell, because Content follows
                // CircuitContent.
                default:
                    CircuitContent = null;
                    break;
            }
            // Raised after every branch, including the default, so Content always reflects the
            // newest CircuitContent or becomes empty.
            OnPropertyChanged("CircuitContent");
        }
        #endregion
        
        #region Private methods

        /// <summary>
        /// Builds one column per bandpass: a coloured QRegion driven by the primary parameter
        /// (LoadImpedance) with a text label driven by the secondary parameter (LoadStatus) on top.
        /// The shared bandpass container goes over the columns, and Visibility is tied to the nodes
        /// found.
        /// </summary>
        private FrameworkElement CreateLoadStatusControls(int numberOfControls, double availableHeight,
            double availableWidth)
        {
            #region PROPERTIES

            var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
            // Gray translucent frame whose thickness matches CircuitMargin, so the bandpass
            // overlay's margin lines up with its inside edge.
            var loadStatusBorder = new Border
            {
                BorderThickness = new Thickness(CircuitMargin),
                BorderBrush = new SolidColorBrush(Color.FromArgb(128, 128, 128, 128)),
                Background = new SolidColorBrush(Color.FromArgb(128, 64, 64, 64))
            };
            // Distinct node addresses feeding the regions; they become the offline check for this
            // cell's Visibility.
            var addresses = new List<ushort>();
            #endregion

            #region CONSTRUCT

            for (var i = 0; i < numberOfControls; i++)
            {
                // Column size: width / count less 8, height less 24. Example: 276 wide with 3
                // columns and 120 high gives 84 by 96, and the region inside gets 76 by 88.
                var labelBorder = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(255, 21, 21, 21)),
                    CornerRadius = new CornerRadius(8.0),
                    Margin = new Thickness(CircuitPadding, 0.0, CircuitPadding, 0.0),
                    Width = availableWidth / numberOfControls - (2.0 * 4.0),
                    Height = availableHeight - (2.0 * 12.0)
                };

                var loadStatusViewModel = new QListViewModel(new QMultiParameterModel());
                AttachStateVariables(loadStatusViewModel, i);
                loadStatusViewModel.Size = new Size(labelBorder.Width - (2.0 * 4.0), labelBorder.Height - (2.0 * 4.0));
                // Colours are mapped only when a primary state variable exists. The unit strings
                // Normal, Low and High are converted to values by that variable, so each colour
                // matches its raw value.
                if (loadStatusViewModel.Primary != null && loadStatusViewModel.Primary.SV != null)
                {
                    var loadStatusStates = new List<DiscreteItem>
                    {
                        new DiscreteItem(Colors.Green, loadStatusViewModel.Primary.SV.DeprecatedUnitStringToValue("Normal")),
                        new DiscreteItem(Colors.Goldenrod, loadStatusViewModel.Primary.SV.DeprecatedUnitStringToValue("Low")), 
                        new DiscreteItem(Colors.OrangeRed, loadStatusViewModel.Primary.SV.DeprecatedUnitStringToValue("High"))
                    };
                    loadStatusViewModel.UpdateItems(loadStatusStates);
                }
                var loadStatusCircle = new QRegion
                {
                    DataContext = loadStatusViewModel
                };

                // Sized to the whole column box, not the padded inner size, and OverrideAlert is
                // set on the label's view model.
                var loadStatusLabelViewModel = new QTextViewModel(new QMultiParameterModel())
                {
                    Size = new Size(labelBorder.Width, labelBorder.Height),
                    Background = Brushes.Transparent,
                    Foreground = Brushes.White,
                    OverrideAlert = true,
                    FontSize = 42,
                    FontWeight = FontWeights.Bold
                };
                // Passing true selects the secondary parameter, so the text shows the LoadStatus
                // value while the region reflects LoadImpedance.
                AttachStateVariables(loadStatusLabelViewModel, i, true);

                var deviceStateLabel = new QLabel
                {
                    DataContext = loadStatusLabelViewModel,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                // The Viewbox scales the label to fit the column; the label is top-aligned within
                // the column.
                var deviceStateLabelViewbox = new Viewbox
                {
                    Child = deviceStateLabel,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Center
                };

                // Children draw in the order added, so the label lies over the coloured region.
                var labelGrid = new Grid();
                labelGrid.Children.Add(loadStatusCircle);
                labelGrid.Children.Add(deviceStateLabelViewbox);

                labelBorder.Child = labelGrid;
                stackPanel.Children.Add(labelBorder);

                // Only the region's items are scanned. The cast expects StateVariableItem, which
                // PopulateSVList uses for every item it adds.
                foreach (var item in loadStatusViewModel.StateVariableItems)
                {
                    var svItem = (StateVariableItem) item;
                    if (!addresses.Contains(svItem.NodeAddr))
                    {
                        addresses.Add(svItem.NodeAddr);
                    }
                }
            }
            loadStatusBorder.Child = stackPanel;

            #endregion

            // Reinitializes the shared container without labels at the same width and height
            // passed to this builder.
            var bandpassControls = CreateBandpassControlsWithoutLabels(numberOfControls, availableHeight,
                availableWidth);
            // Insets the overlay by 12 horizontally and 8 vertically so it sits inside the frame.
            bandpassControls.Margin = new Thickness(CircuitMargin, CircuitPadding * 2.0, CircuitMargin,
                CircuitPadding * 2.0);
            // The frame goes in first and the bandpass overlay second, so the overlay is drawn on
            // top.
            var background = new Grid();
            background.Children.Add(loadStatusBorder);
            background.Children.Add(bandpassControls);
            CreateControlVisibilityBinding(addresses);
            return background;
        }

        /// <summary>
        /// Replaces the address list and rebinds Visibility to ContainedRunShowNodesOffline through
        /// an InverseBoolToVisibilityConverter. Each call discards the previous list.
        /// </summary>
        private void CreateControlVisibilityBinding(List<ushort> relevantNodeAddresses)
        {
            ContainedRunShowNodeAddresses = relevantNodeAddresses;
            var containedRunShowNodesOfflineBinding = new Binding
            {
                Path = new PropertyPath("ContainedRunShowNodesOffline"),
                Source = this,
                Converter = new InverseBoolToVisibilityConverter()
            };
            SetBinding(VisibilityProperty, containedRunShowNodesOfflineBinding);
        }

        /// <summary>
        /// Builds one health tile per bandpass of the first circuit only, so Parameters.Circuits
        /// must hold at least one circuit. Tiles for unassociated bandpasses, or bandpasses without
        /// IChannelData, stay empty. This builder sets no Visibility binding.
        /// </summary>
        private FrameworkElement CreateSystemHealthControls(int numberOfControls, double availableHeight,
            double availableWidth)
        {
            #region PROPERTIES

            var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
            var systemHealthBorder = new Border
            {
                BorderThickness = new Thickness(CircuitMargin),
                BorderBrush = new SolidColorBrush(Color.FromArgb(128, 128, 128, 128)),
                Background = new SolidColorBrush(Color.FromArgb(128, 64, 64, 64))
            };

            #endregion
            
            #region MAIN
            for (var i = 0; i < numberOfControls; i++)
            {
                // Same sizing as the other status columns, but with a half-transparent fill.
                var labelBorder = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(128, 21, 21, 21)),
                    CornerRadius = new CornerRadius(8.0),
                    Margin = new Thickness(CircuitPadding, 0.0, CircuitPadding, 0.0),
                    Width = availableWidth / numberOfControls - (2.0 * 4.0),
                    Height = availableHeight - (2.0 * 12.0)
                };

                var grid = new Grid();

                var bandpass = Parameters.Circuits[0].GetBandpass(i);

                if (bandpass.IsAssociated)
                {
                    var channelData = bandpass.AssociatedBandpass as IChannelData;
                    if (channelData != null)
                    {
                        // The node is looked up by the channel's device key; its Faults list feeds
                        // the event names below.
                        var currentNode = NodeCollectionManager.Instance.GetNodeByKey(channelData.DeviceKey) as Node;

                        // Watches one node for the offline, warning, fault and clip events, plus
                        // every fault name that the node reports.
                        var informationLogic = new DeviceStateLogic { Logic = "one" };
                        informationLogic.Nodes.Add(DeviceStateLogic.GetNodeString(currentNode));
                        informationLogic.NodeEventList.Add(DeviceStateLogic.OFFLINE_STR);
                        informationLogic.NodeEventList.Add(DeviceStateLogic.WARNING_STR);
                        informationLogic.NodeEventList.Add(DeviceStateLogic.FAULT_STR);
                        informationLogic.NodeEventList.Add(DeviceStateLogic.CLIP_STR);

                        TelnetLog.Assert(currentNode != null);

                        foreach (var fault in currentNode.Faults)
                        {
                            informationLogic.NodeEventList.Add(fault.Name);
                        }

                        // Added to _attachedViewModels directly, because this view model does not
                        // go through AttachStateVariables but still needs disposing.
                        var informationViewModel = new QLogicViewModel(informationLogic);
                        _attachedViewModels.Add(informationViewModel);
                        // Half-transparent green when off and orange-red when on.
                        informationViewModel.OffColor = new SolidColorBrush(Color.FromArgb(128, 0, 255, 0));
                        informationViewModel.OnColor = new SolidColorBrush(Color.FromArgb(128, 255, 70, 25));
                        informationViewModel.Size = new Size(labelBorder.Width - (2.0 * 4.0), labelBorder.Height - (2.0 * 4.0));
                        informationViewModel.StateLogic = informationLogic;

                        var informationRegion = new QLogicRegion
                        {
                            DataContext = informationViewModel
                        };


                        // Two units smaller than the region and not hit-testable, so clicks pass
                        // through the text to the QLogicRegion below.
                        var stackedLabel = new Label
                        {
                            Height = informationViewModel.Size.Height-2,
                            Width = informationViewModel.Size.Width-2,
                            Background = Brushes.Transparent,
                            Foreground = Brushes.White,
                            FontSize = 40,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            IsHitTestVisible = false
                        };

                        // The text shows the view model's DeviceState, so it updates with the
                        // logic result.
                        var labelBinding = new Binding("DeviceState") { Source = informationViewModel };
                        stackedLabel.SetBinding(ContentProperty, labelBinding);

                        grid.Children.Add(informationRegion);
                        grid.Children.Add(stackedLabel);
                    }
                }
                labelBorder.Child = grid;
                stackPanel.Children.Add(labelBorder);
            }
            systemHealthBorder.Child = stackPanel;
            #endregion

            var bandpassControls = CreateBandpassControlsWithoutLabels(numberOfControls, availableHeight, availableWidth);
            bandpassControls.Margin = new Thickness(CircuitMargin, CircuitPadding * 2.0, CircuitMargin,
                CircuitPadding * 2.0);

            var bg = new Grid { Children = { systemHealthBorder, bandpassControls } };
            return bg;
        }

        /// <summary>
        /// Builds one column per bandpass. For the AmpTemp indications the column shows only a
        /// value label from a subranged view model; for the headroom indications it shows a bar
        /// meter with the value label over it. Node addresses from each column gate Visibility.
        /// </summary>
        private FrameworkElement CreateThermalOrAcControls(int numberOfControls, double availableHeight,
            double availableWidth)
        {
            #region PROPERTIES

            var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
            
            var addresses = new List<ushort>();
            #endregion

            #region CONSTRUCT

            for (var i = 0; i < numberOfControls; i++)
            {
                Border labelBorder;
                Grid labelGrid;

                if (CircuitDisplay == CircuitIndications.AmpTemp2 || CircuitDisplay == CircuitIndications.AmpTemp1)
                {
                    // The helper builds the column border through its out parameter and attaches
                    // the primary state variable to the new view model.
                    var meterViewModel = CreateSubrangeViewModelForAcCiruitContainerCtrl(numberOfControls, availableHeight, availableWidth, i, out labelBorder);
                    var meterLabel = CreateLabelForThermalOrACControls(meterViewModel);

                    // In a stacked-on-end rack the label is turned -90 degrees for a Left
                    // orientation and 90 degrees otherwise, matching DisplayNoAssociation.
                    if (_isGsoe)
                    {
                        meterLabel.LayoutTransform = _associatedRackOrientation == HouseOrientation.Left
                            ? new RotateTransform(-90)
                            : new RotateTransform(90);
                    }

                    labelGrid = new Grid();
                    labelGrid.Children.Add(meterLabel);
                    labelBorder.Child = labelGrid;

                    foreach (var item in meterViewModel.StateVariableItems)
                    {
                        var svItem = (StateVariableItem)item;
                        if (!addresses.Contains(svItem.NodeAddr))
                        {
                            addresses.Add(svItem.NodeAddr);
                        }
                    }
                }
                else
                {
                    QMeterView meter;
                    // Creates both the meter view and its view model; the meter goes into the grid
                    // first so the label draws over it.
                    var meterViewModel = CreateMeterViewModelForCircuitContainerCtrl(numberOfControls, availableHeight, availableWidth, i, out labelBorder, out meter);
                    var meterLabel = CreateLabelForThermalOrACControls(meterViewModel);

                    labelGrid = new Grid();
                    labelGrid.Children.Add(meter);
                    labelGrid.Children.Add(meterLabel);
                    labelBorder.Child = labelGrid;

                    foreach (var item in meterViewModel.StateVariableItems)
                    {
                        var svItem = (StateVariableItem)item;
                        if (!addresses.Contains(svItem.NodeAddr))
                        {
                            addresses.Add(svItem.NodeAddr);
                        }
                    }
                }
                stackPanel.Children.Add(labelBorder);
            }

            #endregion
            // Uses the transparent-fill circuit border rather than the gray-filled frame used by
            // the other status builders.
            var background = CreateCircuitBorder();
            background.Child = stackPanel;
            
            var bandpassControls = CreateBandpassControlsWithoutLabels(numberOfControls, availableHeight,
                availableWidth);
            bandpassControls.Margin = new Thickness(CircuitMargin, CircuitPadding * 2.0, CircuitMargin,
                CircuitPadding * 2.0);

            var containerGrid = new Grid();
            containerGrid.Children.Add(background);
            containerGrid.Children.Add(bandpassControls);
            // Collects addresses from every column, whichever branch built it.
            CreateControlVisibilityBinding(addresses);
            return containerGrid;
        }

        /// <summary>
        /// Takes QSubrangedViewModel so both the subranged branch and the QMeterViewModel branch
        /// can share it. The label content is the view model's Position passed through
        /// PositionToStringConverter.
        /// </summary>
        private Viewbox CreateLabelForThermalOrACControls(QSubrangedViewModel meterViewModel)
        {
            var meterLabel = new Label
            {
                Background = Brushes.Transparent,
                Foreground = Brushes.White,
                FontSize = 56,
                FontWeight = FontWeights.Bold,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            var positionBinding = new Binding("Position") { Source = meterViewModel };
            var positionConv = new PositionToStringConverter {ViewModel = meterViewModel};
            // Headroom shows a plain percentage. The other format has three sections for positive,
            // negative and zero values: with .NET section formatting, 48 shows as 48v, -3 as Error
            // and 0 as 0v.
            if (CircuitDisplay == CircuitIndications.HFHeadroom || CircuitDisplay == CircuitIndications.LFHeadroom) positionConv.StringFormat = "{0}%";
            else positionConv.StringFormat = "{0:#v;Error;0v}";
            positionBinding.Converter = positionConv;
            meterLabel.SetBinding(ContentProperty, positionBinding);

            // The Viewbox scales the text to the column but stops at MaximumVoltageLabelWidth.
            var meterLabelViewbox = new Viewbox
            {
                Child = meterLabel,
                MaxWidth = MaximumVoltageLabelWidth
            };
            return meterLabelViewbox;
        }

        /// <summary>
        /// Same layout as the load-status columns, but both the region and the label read the
        /// InputPriority parameter. The region is coloured from the High, Medium and Low values,
        /// and the label uses a QPriorityInputViewModel.
        /// </summary>
        private FrameworkElement CreateInputPriorityControls(int numberOfControls, double availableHeight,
            double availableWidth)
        {
            #region PROPERTIES

            var stackPanel = new StackPanel {Orientation = Orientation.Horizontal};
            var inputPriorityBorder = new Border
            {
                BorderThickness = new Thickness(CircuitMargin),
                BorderBrush = new SolidColorBrush(Color.FromArgb(128, 128, 128, 128)),
                Background = new SolidColorBrush(Color.FromArgb(128, 64, 64, 64))
            };
            var addresses = new List<ushort>();
            #endregion

            #region CONSTRUCT

            for (var i = 0; i < numberOfControls; i++)
            {
                // Identical to the load-status sizing, written with the named constants: width /
                // count less 8, height less 24.
                var labelBorder = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(255, 21, 21, 21)),
                    CornerRadius = new CornerRadius(8.0),
                    Margin = new Thickness(CircuitPadding, 0.0, CircuitPadding, 0.0),
                    Width = availableWidth / numberOfControls - CircuitPadding * 2.0,
                    Height = availableHeight - CircuitMargin * 2.0
                };

                var inputPriorityViewModel = new QListViewModel(new QMultiParameterModel());
                AttachStateVariables(inputPriorityViewModel, i);
                inputPriorityViewModel.Size = new Size(labelBorder.Width - (CircuitPadding * 2.0),
                    labelBorder.Height - (CircuitPadding * 2.0));
                // Colours are mapped only when a primary state variable exists; each unit string
                // is converted by that variable to its raw value.
                if (inputPriorityViewModel.Primary != null && inputPriorityViewModel.Primary.SV != null)
                {
                    var inputPriorityStates = new List<DiscreteItem>
                    {
                        new DiscreteItem(Colors.Green, inputPriorityViewModel.Primary.SV.DeprecatedUnitStringToValue("High")),
                        new DiscreteItem(Colors.Orange, inputPriorityViewModel.Primary.SV.DeprecatedUnitStringToValue("Medium")), 
                        new DiscreteItem(Colors.Red, inputPriorityViewModel.Primary.SV.DeprecatedUnitStringToValue("Low")),
                    };
                    inputPriorityViewModel.UpdateItems(inputPriorityStates);
                }
                var inputPriorityCircle = new QRegion
                {
                    DataContext = inputPriorityViewModel
                };

                var inputPriorityLabelViewModel = new QPriorityInputViewModel(new QMultiParameterModel())
                {
                    Size = new Size(labelBorder.Width, labelBorder.Height),
                    Background = Brushes.Transparent,
                    Foreground = Brushes.White,
                    OverrideAlert = true,
                    FontSize = 42,
                    FontWeight = FontWeights.Bold
                };
                // The secondary lookup for InputPriority returns the same parameter type as the
                // primary one, so both view models follow one value.
                AttachStateVariables(inputPriorityLabelViewModel, i, true);

                var label = new QLabel
                {
                    DataContext = inputPriorityLabelViewModel,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                var labelViewbox = new Viewbox
                {
                    Child = label,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Center
                };

                var labelGrid = new Grid();
                labelGrid.Children.Add(inputPriorityCircle);
                labelGrid.Children.Add(labelViewbox);

                labelBorder.Child = labelGrid;
                stackPanel.Children.Add(labelBorder);

                foreach (var item in inputPriorityViewModel.StateVariableItems)
                {
                    var svItem = (StateVariableItem)item;
                    if (!addresses.Contains(svItem.NodeAddr))
                    {
                        addresses.Add(svItem.NodeAddr);
                    }
                }
            }
            inputPriorityBorder.Child = stackPanel;

            #endregion

            var bandpassControls = CreateBandpassControlsWithoutLabels(numberOfControls, availableHeight,
                availableWidth);
            bandpassControls.Margin = new Thickness(CircuitMargin, CircuitPadding * 2.0, CircuitMargin,
                CircuitPadding * 2.0);
            var background = new Grid();
            background.Children.Add(inputPriorityBorder);
            background.Children.Add(bandpassControls);
            CreateControlVisibilityBinding(addresses);
            return background;
        }

        /// <summary>
        /// One coloured region per bandpass, with no text. The primary parameter comes from
        /// GetAESStatusStateVariable, which picks a status channel from the current input source;
        /// addresses collected here gate Visibility.
        /// </summary>
        private FrameworkElement CreateAESStatusControls(int numberOfControls, double availableHeight,
            double availableWidth)
        {
            #region PROPERTIES

            var stackPanel = new StackPanel {Orientation = Orientation.Horizontal};
            var aesStatusBorder = new Border
            {
                BorderThickness = new Thickness(CircuitMargin),
                BorderBrush = new SolidColorBrush(Color.FromArgb(128, 128, 128, 128)),
                Background = new SolidColorBrush(Color.FromArgb(128, 64, 64, 64))
            };
            var addresses = new List<ushort>();
            #endregion

            #region CONSTRUCT

            for (var i = 0; i < numberOfControls; i++)
            {
                var labelBorder = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(255, 21, 21, 21)),
                    CornerRadius = new CornerRadius(8.0),
                    Margin = new Thickness(CircuitPadding, 0.0, CircuitPadding, 0.0),
                    Width = availableWidth / numberOfControls - CircuitPadding * 2.0,
                    Height = availableHeight - CircuitMargin * 2.0
                };

                var aesStatusViewModel = new QListViewModel(new QMultiParameterModel());
                AttachStateVariables(aesStatusViewModel, i);
                aesStatusViewModel.Size = new Size(labelBorder.Width - (CircuitPadding * 2.0),
                    labelBorder.Height - (CircuitPadding * 2.0));
                // Raw value 1 maps to green and 0 to red. This mapping is applied only when a
                // primary state variable was found.
                if (aesStatusViewModel.Primary != null && aesStatusViewModel.Primary.SV != null)
                {
                    var aesStatusStates = new List<DiscreteItem>
                    {
                        new DiscreteItem(Colors.Green, 1),
                        new DiscreteItem(Colors.Red, 0)
                    };
                    aesStatusViewModel.UpdateItems(aesStatusStates);
                }
                var aesStatusCircle = new QRegion
                {
                    DataContext = aesStatusViewModel
                };

                labelBorder.Child = aesStatusCircle;
                stackPanel.Children.Add(labelBorder);

                foreach (var item in aesStatusViewModel.StateVariableItems)
                {
                    var svItem = (StateVariableItem)item;
                    if (!addresses.Contains(svItem.NodeAddr))
                    {
                        addresses.Add(svItem.NodeAddr);
                    }
                }
            }
            aesStatusBorder.Child = stackPanel;

            #endregion

            var bandpassControls = CreateBandpassControlsWithoutLabels(numberOfControls, availableHeight,
                availableWidth);
            bandpassControls.Margin = new Thickness(CircuitMargin, CircuitPadding * 2.0, CircuitMargin,
                CircuitPadding * 2.0);
            var background = new Grid();
            background.Children.Add(aesStatusBorder);
            background.Children.Add(bandpassControls);
            CreateControlVisibilityBinding(addresses);
            return background;
        }

        /// <summary>
        /// Builds one spinner fed straight from AESTrimsControlSVs rather than through
        /// PopulateSVList. An empty list shows the No Association text in the same frame and
        /// Viewbox.
        /// </summary>
        private Border CreateAESTrimsControl(int numberOfControls, double availableHeight, double availableWidth)
        {
            Border outerBorder;
            TelnetLog.Assert(Parameters.IsTopLevelSpinner);

            outerBorder = new Border
            {
                BorderThickness = new Thickness(4),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51)),
                Background = new SolidColorBrush(Color.FromArgb(128, 64, 64, 64))
            };
            var viewbox = new Viewbox
            {
                Height = availableHeight,
                Width = availableWidth,
                Stretch = Stretch.Uniform
            };

            // Created before the Count check; it is used and added to AttachedViewModels only when
            // the list is non-empty.
            var spinnerViewModel = new QSpinnerViewModel(new QSubrangedModel());
            if (AESTrimsControlSVs.Count > 0)
            {
                spinnerViewModel.StateVariableItems = AESTrimsControlSVs;

                AttachedViewModels.Add(spinnerViewModel);

                // Configures the spinner for a dB unit through the array-volume helper.
                ArrayVolumeControlHelper.SetupViewModel("dB", spinnerViewModel);

                var spinner = new QSpinner {DataContext = spinnerViewModel};
                viewbox.Child = spinner;
                outerBorder.Child = viewbox;
            }
            else
            {
                DisplayNoAssociation(outerBorder, viewbox);
            }
            return outerBorder;
        }

        /// <summary>
        /// Builds a row of level meters over the full width less 24, then layers the labelled
        /// bandpass container and two meter scales on top. DiscoveryManager.TestDriverUseMeterMap
        /// chooses between meters drawn in one shared QMeterMapViewModel and one QMeterView per
        /// column.
        /// </summary>
        private FrameworkElement CreateMeterControls(int numberOfControls, QMeterMapViewModel meterMap)
        {
            double height = Parameters.Height;
            double width = Parameters.Width - CircuitMargin * 2.0;
            StackPanel controlPanel;
            int colWidth;
            QMeterMap meterMapView;
            // May return a new map when none was passed, so meterMap is reassigned before the loop
            // uses it.
            meterMap = CreateMapControlPanel(numberOfControls, height, width, meterMap, out controlPanel, out colWidth, out meterMapView);

            for (var i = 0; i < numberOfControls; i++)
            {
                // In the map path the shared MeterType chooses two meters per column for output or
                // one for input; this flag is read again for each column.
                if (DiscoveryManager.TestDriverUseMeterMap)
                {
                    if (MeterControlsCreationHelper.Instance.MeterType == MeterTypes.Output)
                    {
                        CreateOutputMeters(meterMap, colWidth, height, i);
                    }
                    else
                    {
                        CreateInputMeters(meterMap, colWidth, height, i);
                    }
                }  
                else
                {
                    Border meterBorder;
                    QMeterView meter;
                    // The returned view model is dropped here; it stays reachable through
                    // _attachedViewModels, where AttachStateVariables put it.
                    CreateMeterViewModelForCircuitContainerCtrl(numberOfControls, height, width, i, out meterBorder, out meter);
                    meterBorder.Child = meter;
                    controlPanel.Children.Add(meterBorder);                
                }
            }
            
            // In the map path with a passed-in map no QMeterMap view was created, so the border is
            // left without a child.
            var circuitBorder = CreateCircuitBorderParent(controlPanel, meterMapView);
            var bandpasses = CreateBandpassControls(numberOfControls, height, width);

            var grid = AddMeterOverlays(circuitBorder, bandpasses);

            return grid;
        }

        /// <summary>
        /// Splits each column 60/40 between a level meter and a meter built with isGainReduction
        /// true. Example: colWidth 92 leaves 84 inside, giving 50.4 and 33.6 wide; for column 1 the
        /// level meter starts at 96 and the second at 151.2, both 24 shorter than the height.
        /// </summary>
        private void CreateOutputMeters(QMeterMapViewModel meterMap, int colWidth, double availableHeight, int bandpassIndex)
        {
            var nonGrTopLeft = new Point(CircuitPadding + (bandpassIndex * colWidth), 0.0);
            var nonGrSize = new Size((colWidth - (CircuitPadding * 2.0)) * .6, availableHeight - (CircuitMargin * 2.0));
            var grSize = new Size((colWidth - (CircuitPadding * 2.0)) * .4, availableHeight - (CircuitMargin * 2.0));
            var grTopLeft = new Point(CircuitPadding + (bandpassIndex * colWidth) + (colWidth * 0.6), 0.0);

            // For the internal overlay the meters are placed in canvas coordinates, offset by
            // Parameters.Location and aligned to its Y, instead of relative to this control.
            if (CircuitDisplay == CircuitIndications.InternalMeterOverlay)
            {
                var x = Parameters.Location.X + CircuitPadding + bandpassIndex * colWidth;
                nonGrTopLeft = new Point(x, Parameters.Location.Y);
                grTopLeft = new Point(x + colWidth * 0.6, Parameters.Location.Y);
            }
            var nonGrMeterViewModel = meterMap.AddMeter(ContainerVM.CircuitGridModel, nonGrTopLeft, nonGrSize, _outputNonGrMeterForeground, _nonGrMeterBackground, bandpassIndex);
            var grMeterViewModel = meterMap.AddMeter(ContainerVM.CircuitGridModel, grTopLeft, grSize, _outputGrMeterForeground, _grMeterBackground, bandpassIndex);
            // Passing isGainReduction true also makes AttachStateVariables select the secondary
            // parameter for that meter.
            AttachSVAndSetParams(bandpassIndex, nonGrMeterViewModel, false);
            AttachSVAndSetParams(bandpassIndex, grMeterViewModel, true);
        }

        /// <summary>
        /// One meter per column, the full column width less padding, in the input colours; only the
        /// primary parameter is attached.
        /// </summary>
        private void CreateInputMeters(QMeterMapViewModel meterMap, int colWidth, double availableHeight, int bandpassIndex)
        {
            var topLeft = new Point(CircuitPadding + (bandpassIndex * colWidth), 0.0);
            var size = new Size(colWidth - (CircuitPadding * 2.0), availableHeight - (CircuitMargin * 2.0));

            if (CircuitDisplay == CircuitIndications.InternalMeterOverlay)
            {
                var x = Parameters.Location.X + CircuitPadding + bandpassIndex * colWidth;
                topLeft = new Point(x, Parameters.Location.Y);
            }

            var nonGrMeterViewModel = meterMap.AddMeter(ContainerVM.CircuitGridModel, topLeft, size, _inputMeterForeground, _nonGrMeterBackground, bandpassIndex);
            AttachSVAndSetParams(bandpassIndex, nonGrMeterViewModel, false);
        }

        /// <summary>
        /// AttachStateVariables first sets ValueEquation to Sum or Single from the circuit count. A
        /// meter marked isGainReduction over more than one circuit then switches to
        /// MaximumPositive. Example: with two circuits the level meter sums its channels and the
        /// other meter shows their largest value.
        /// </summary>
        private void AttachSVAndSetParams(int bandpassIndex, QSubrangedViewModel meterViewModel, bool isGainReduction)
        {
            AttachStateVariables(meterViewModel, bandpassIndex, isGainReduction);
            meterViewModel.Minimum = MinimumMeterRange;
            meterViewModel.IsGainReduction = isGainReduction;

			if (meterViewModel.IsGainReduction && Parameters.Circuits.Count > 1) meterViewModel.ValueEquation = VEQSelect.MaximumPositive;
        }

		/// <summary>
		/// Layers, from bottom to top: the circuit border, the bandpass controls, then two scales
		/// tracking the bandpass controls. Stacked-on-end racks with a Left orientation use
		/// placements 180 and 270; other stacked racks use 90 and 0.
		/// </summary>
		private Grid AddMeterOverlays(Border circuitBorder, FrameworkElement bandpasses)
		{
			bandpasses.Margin = new Thickness(CircuitMargin, CircuitPadding * 2.0, CircuitMargin, CircuitPadding * 2.0);

			var grid = new Grid();
			grid.Children.Add(circuitBorder);
			grid.Children.Add(bandpasses);

			var primaryScalePlacement = MeterScalePlacement.Left;
			var secondaryScalePlacement = MeterScalePlacement.Right;
			if (_isGsoe)
			{
				primaryScalePlacement = _associatedRackOrientation == HouseOrientation.Left ? MeterScalePlacement.Relative180 : MeterScalePlacement.Relative90;
				secondaryScalePlacement = _associatedRackOrientation == HouseOrientation.Left ? MeterScalePlacement.Relative270 : MeterScalePlacement.Relative0;
			}
            AddMeterScale(grid, bandpasses, primaryScalePlacement);
			AddMeterScale(grid, bandpasses, secondaryScalePlacement);

			return grid;
		}

		/// <summary>
		/// The scale takes the container's rendered width and height and its Visibility through
		/// bindings, so it follows layout changes and hides with the bandpasses. Tick thickness is
		/// 6, tick length 24, font size 28 and the side margin 12.
		/// </summary>
		private void AddMeterScale(Grid parent, FrameworkElement container, MeterScalePlacement placement)
        {
	        var scale = new ShowModeMeterScale
	        {
		        TickThickness = CircuitPadding * 1.5,
		        TickPlacement = placement,
		        TickLength = CircuitMargin * 2.0,
		        Foreground = Brushes.White,
		        FontSize = CircuitPadding * 7.0,
		        Margin = new Thickness(CircuitMargin, 0.0, CircuitMargin, 0.0)
	        };

            var heightBinding = new Binding("ActualHeight") {Source = container};
            scale.SetBinding(HeightProperty, heightBinding);

	        var widthBinding = new Binding("ActualWidth") {Source = container};
			scale.SetBinding(WidthProperty, widthBinding); 

            var containerVisibility = new Binding("Visibility") { Source = container };
            scale.SetBinding(VisibilityProperty, containerVisibility);

			parent.Children.Add(scale);
		}

        /// <summary>
        /// Same column border as the meter builder. IsGainReduction follows whether the state
        /// machine is in the gain-reduction meter type, and the primary parameter is attached with
        /// the default value equation.
        /// </summary>
        private QSubrangedViewModel CreateSubrangeViewModelForAcCiruitContainerCtrl(int numberOfControls,
            double availableHeight, double availableWidth, int bandpassIndex, out Border meterBorder)
        {
            meterBorder = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(255, 21, 21, 21)),
                CornerRadius = new CornerRadius(8.0),
                Margin = new Thickness(CircuitPadding, 0.0, CircuitPadding, 0.0),
                Width = availableWidth / numberOfControls - CircuitPadding * 2.0,
                Height = availableHeight - CircuitMargin * 2.0
            };

            var subrangeMeterViewModel = new GlobalQSubrangedViewModel(new QSubrangedModel())
            {
                IsGainReduction = _stateMachine.IsInMode(PMMeterType.GainReduction),
                Size = new Size(meterBorder.Width - (2.0 * CircuitPadding), meterBorder.Height - (2.0 * CircuitPadding)),
                TickPlacement = TickPlacementEnhanced.Right
            };
			AttachStateVariables(subrangeMeterViewModel, bandpassIndex);
			subrangeMeterViewModel.Minimum = MinimumMeterRange;

            return subrangeMeterViewModel;
        }

	    /// <summary>
	    /// Like the subranged variant, but it also creates the QMeterView bound to the new view
	    /// model and sets a peak line two units thick.
	    /// </summary>
	    private QMeterViewModel CreateMeterViewModelForCircuitContainerCtrl(int numberOfControls, double availableHeight,
		    double availableWidth, int bandpassIndex, out Border meterBorder, out QMeterView meter)
	    {
		    meterBorder = new Border
		    {
			    Background = new SolidColorBrush(Color.FromArgb(255, 21, 21, 21)),
			    CornerRadius = new CornerRadius(8.0),
			    Margin = new Thickness(CircuitPadding, 0.0, CircuitPadding, 0.0),
			    Width = availableWidth / numberOfControls - CircuitPadding * 2.0,
			    Height = availableHeight - CircuitMargin * 2.0
		    };

		    var meterViewModel = new QMeterViewModel(new QMeterModel())
		    {
			    IsGainReduction = _stateMachine.IsInMode(PMMeterType.GainReduction),
                Size = new Size(meterBorder.Width - (2.0 * CircuitPadding), meterBorder.Height - (2.0 * CircuitPadding)),
			    TickPlacement = TickPlacementEnhanced.Right,
				PeakLineThickness = CircuitPadding * 0.5
		    };
			AttachStateVariables(meterViewModel, bandpassIndex);
		    meterViewModel.Minimum = MinimumMeterRange;

		    meter = new QMeterView {DataContext = meterViewModel};

		    return meterViewModel;
	    }

        /// <summary>
        /// Chooses the border's child by the same flag that CreateMapControlPanel used, so the
        /// panel and the map view are never both set.
        /// </summary>
        private static Border CreateCircuitBorderParent(StackPanel controlPanel, QMeterMap meterMapView)
        {
            Border circuitBorderParent = CreateCircuitBorder();

            if (DiscoveryManager.TestDriverUseMeterMap)
            {
                if (meterMapView != null)
                {
                    circuitBorderParent.Child = meterMapView;
                }
            }
            else
            {
                circuitBorderParent.Child = controlPanel;
            }
            return circuitBorderParent;
        }

        /// <summary>
        /// Gray half-transparent frame CircuitMargin thick, with a transparent fill so meters and
        /// overlays behind it stay visible.
        /// </summary>
        private static Border CreateCircuitBorder()
        {
            Border circuitBorderParent = new Border
            {
                BorderThickness = new Thickness(CircuitMargin),
                BorderBrush = new SolidColorBrush(Color.FromArgb(128, 128, 128, 128)),
                Background = Brushes.Transparent
            };
            return circuitBorderParent;
        }

        /// <summary>
        /// Column width uses integer division of the truncated width: 276 over 3 gives 92, and zero
        /// controls gives 0 instead of dividing by zero. In the map path a map is created only when
        /// none was passed, sized to the width by the height less 24. It is then recorded as the
        /// display map if none is held. The direct path returns an empty horizontal panel.
        /// </summary>
        private QMeterMapViewModel CreateMapControlPanel(int numberOfControls, double height, double width, QMeterMapViewModel meterMap, out StackPanel controlPanel, out int colWidth, out QMeterMap meterMapView)
        {
            controlPanel = null;
            colWidth = numberOfControls == 0 ? 0 : (int)width / numberOfControls;
            meterMapView = null;

            if (DiscoveryManager.TestDriverUseMeterMap)
            {
                if (meterMap == null)
                {
                    meterMap = new QMeterMapViewModel((int)width, (int)(height - CircuitMargin * 2.0), null, Color.FromArgb(0, 0, 0, 0));
#pragma warning disable 162, 429
					TelnetLog.Assert(null == _circuitDisplayMap);
                    if (_circuitDisplayMap == null)
                    {
                        _circuitDisplayMap = new CircuitDisplayArgs(CircuitDisplay, meterMap);
                    }
#pragma warning restore 162, 429
                    meterMapView = new QMeterMap();
                    meterMapView.Container.Children.Add(meterMap.Map);
                }

            }
            else
            {
                controlPanel = new StackPanel { Orientation = Orientation.Horizontal };
            }
            return meterMap;
        }

        /// <summary>
        /// Reinitializes the shared container with the configured labels and returns that same
        /// instance.
        /// </summary>
        private FrameworkElement CreateBandpassControls(int numberOfControls, double availableHeight,
            double availableWidth)
        {
            BandpassContainer.Initialize(Parameters.Circuits, numberOfControls, Parameters.BandpassLabels,
                availableWidth, availableHeight, CircuitDisplay);
            return BandpassContainer;
        }

        /// <summary>
        /// Passing null labels makes the container draw its controls without labels, for use over
        /// status columns.
        /// </summary>
        private FrameworkElement CreateBandpassControlsWithoutLabels(int numberOfControls, double availableHeight,
            double availableWidth)
        {
            BandpassContainer.Initialize(Parameters.Circuits, numberOfControls, null,
                availableWidth, availableHeight, CircuitDisplay);
            return BandpassContainer;


        }

        /// <summary>
        /// The false flag with the current indication distinguishes plain test mode from the
        /// non-muting variant below.
        /// </summary>
        private FrameworkElement CreateTestModeControls(int numberOfControls, double availableHeight,
            double availableWidth)
        {

            BandpassContainer.InitializeTestMode(Parameters.Circuits, numberOfControls, Parameters.BandpassLabels,
                availableWidth, availableHeight, false, CircuitDisplay);
            return BandpassContainer;
        }

        private FrameworkElement CreateNonMutingSubModeControls(int numberOfControls, double availableHeight,
            double availableWidth)
        {

            BandpassContainer.InitializeTestMode(Parameters.Circuits, numberOfControls, Parameters.BandpassLabels,
                availableWidth, availableHeight, true, CircuitIndications.Null);
            return BandpassContainer;
        }

        /// <summary>
        /// The list goes by ref, so the helper can add the view models it builds and Dispose will
        /// still release them.
        /// </summary>
        private FrameworkElement CreateInputAttenuationControls(double availableHeight, double availableWidth)
        {
            return DelayControlsHelpers.CreateInputAttenuationControls(this, ref _attachedViewModels,
                availableHeight, availableWidth);
        }

        /// <summary>
        /// Public so helpers can show a message in place of a control; the Viewbox takes 90% of the
        /// space given and centres the text vertically.
        /// </summary>
        public Border CreateNoAssociationDisplay(double availableHeight, double availableWidth,
            string message = "No Association")
        {
            var border = new Border
            {
                BorderThickness = new Thickness(4),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51)),
                Background = new SolidColorBrush(Color.FromArgb(128, 64, 64, 64))
            };
            var viewbox = new Viewbox
            {
                Height = availableHeight * 0.9,
                Width = availableWidth * 0.9,
                VerticalAlignment = VerticalAlignment.Center,
                Stretch = Stretch.Uniform
            };

            DisplayNoAssociation(border, viewbox, message);
            return border;
        }

        /// <summary>
        /// Fills the given border with the given Viewbox holding wrapped white text. In
        /// stacked-on-end racks the text is rotated the same way as the thermal labels.
        /// </summary>
        public void DisplayNoAssociation(Border circuitBorder, Viewbox viewbox, string message = "No Association")
        {
            IsUsingViewbox = true;
            var mute = new TextBlock
            {
                Text = message,
                Foreground = Brushes.White,
                TextWrapping = TextWrapping.Wrap,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            if (_isGsoe)
            {
                mute.LayoutTransform = _associatedRackOrientation == HouseOrientation.Left
                    ? new RotateTransform(-90)
                    : new RotateTransform(90);
            }
            viewbox.Child = mute;
            circuitBorder.Child = viewbox;
        }

        /// <summary>
        /// The unit string is passed to the helper unchanged.
        /// </summary>
        private FrameworkElement CreateDelayControl(string valueUnit, double availableHeight, double availableWidth)
        {
            return DelayControlsHelpers.CreateDelayControl(this, valueUnit, availableHeight, availableWidth);
        }

        private FrameworkElement CreateArrayVolumeControl(double availableHeight, double availableWidth)
        {
            return ArrayVolumeControlHelper.CreateArrayVolumeControl(this, availableHeight, availableWidth);
        }

        private FrameworkElement CreateArrayLevelAndShadingControl(double availableHeight, double availableWidth)
        {
            return ArrayVolumeControlHelper.CreateArrayLevelAndShadingControl(this, ref _attachedViewModels,
                availableHeight, availableWidth);
        }

        /// <summary>
        /// Hands the container's view model, every circuit and the rack orientation to a new
        /// selector control on each rebuild.
        /// </summary>
        private FrameworkElement CreateInputSourceSelectors(HouseOrientation associatedRackOrientation)
        {
            return new InputSourceSelector(ContainerVM, Parameters.Circuits, associatedRackOrientation);
        }

        /// <summary>
        /// A generic DistributedFillViewModel shows Preset Selected, and a container without an
        /// associated bandpass shows No Association; only otherwise is a tuning control built.
        /// ContainerVM must be non-null for the second check.
        /// </summary>
        private FrameworkElement CreateSpeakerTuningControls(double availableHeight, double availableWidth)
        {
            var distributedFillVM = ContainerVM as DistributedFillViewModel;
            if (distributedFillVM != null && distributedFillVM.IsGeneric)
            {
                return CreateNoAssociationDisplay(availableHeight, availableWidth, "Preset Selected");
            }
            if (!ContainerVM.CircuitGridModel.HasAssociatedBandpass)
            {
                return CreateNoAssociationDisplay(availableHeight, availableWidth, "No Association");
            }
            return new SpeakerTuningControl(ContainerVM);
        }

		#region StateVariable Transient Connection Support

        // State Variable population methods

        private void AttachStateVariables(QMultiParameterViewModel viewModel, int bandpassIndex, bool isSeconaryParam = false)
		{
			// The value equation here depends on the number of circuits, not on the items found.
			// Example: one circuit with a linked channel yields two items but still Single.
			PopulateSVList(viewModel, bandpassIndex, isSeconaryParam);
			viewModel.ValueEquation = Parameters.Circuits.Count > 1 ? VEQSelect.Sum : VEQSelect.Single;
			_attachedViewModels.Add(viewModel);
		}

		/// <summary>
		/// Detaches and removes every current item, then rebuilds the list; here the value equation
		/// depends on the item count. Example: three items with isGainReduction true give
		/// MaximumPositive, one item gives Single. The flag also chooses the secondary parameter,
		/// and the view model is not added to _attachedViewModels again.
		/// </summary>
		public void RefreshViewModelStateVariables(QMultiParameterViewModel viewModel, int bandpassIndex, bool isGainReduction)
	    {
			if (viewModel == null) return;

		    // Detatch all of the existing SV items
			foreach (var item in viewModel.StateVariableItems)
			{
				// The cast expects StateVariableItem entries; only null entries are skipped.
				var svItem = (StateVariableItem)item;
				if (svItem != null)
				{
					svItem.Detach();
				}
			}
			viewModel.StateVariableItems.Clear();

		    // Repopulate from scratch
		    PopulateSVList(viewModel, bandpassIndex, isGainReduction);
			if (isGainReduction)
			{
				viewModel.ValueEquation = viewModel.StateVariableItems.Count > 1 ? VEQSelect.MaximumPositive : VEQSelect.Single;
			}
			else
			{
				viewModel.ValueEquation = viewModel.StateVariableItems.Count > 1 ? VEQSelect.Sum : VEQSelect.Single;
			}
		}

	    /// <summary>
	    /// Starts from a copy of the existing items, so calling it without clearing first appends
	    /// duplicates. Each circuit must have a bandpass at bandpassIndex. Example: circuit A on
	    /// channel 1 linked to 2 and circuit B on channel 3 give items A1, A2 and B3, and lookups
	    /// that return null are skipped.
	    /// </summary>
	    private void PopulateSVList(QMultiParameterViewModel viewModel, int bandpassIndex, bool isSecondaryParam)
		{
			var svItemList = new List<IStateVariableItem>(viewModel.StateVariableItems);
			foreach (var circuit in Parameters.Circuits)
			{
			    var bandpass = circuit.Bandpasses[bandpassIndex];
			    if (bandpass.IsAssociated)
				{
				    var channelData = bandpass.AssociatedBandpass as IChannelData;
					if (channelData != null)
					{
						var stateVariable = isSecondaryParam ? GetSecondaryStateVariableForChannel(channelData.DeviceKey, channelData.ChannelNumber) : GetStateVariableForChannel(channelData.DeviceKey, channelData.ChannelNumber);
						if (stateVariable != null)
						{
							svItemList.Add(new StateVariableItem(stateVariable));
						}

						if (channelData.HasLinkedChannels)
						{
							// Linked channels are looked up with the same device key as the main
							// channel.
							foreach (var linkedChannel in channelData.LinkedChannels)
							{
								stateVariable = isSecondaryParam ? GetSecondaryStateVariableForChannel(channelData.DeviceKey, linkedChannel) : GetStateVariableForChannel(channelData.DeviceKey, linkedChannel);
								if (stateVariable != null)
								{
									svItemList.Add(new StateVariableItem(stateVariable));
								}
							}
						}
					}
				}
			}
			viewModel.StateVariableItems = svItemList;
		}

        /// <summary>
        /// Maps the current indication to the monitor parameter used as the primary value. For the
        /// two AmpTemp indications the lookup always uses channel 1, whatever channel is passed.
        /// Meter indications fall through to the default, where the shared helper's input/output
        /// and RMS/average settings choose one of four level parameters.
        /// </summary>
        private StateVariable GetStateVariableForChannel(IVenueElementKey deviceKey, int channel)
        {
            StateVariable result;
            switch (CircuitDisplay)
            {
                case CircuitIndications.DelayFt:
                case CircuitIndications.DelayMs:
                case CircuitIndications.DelayM:
                    result = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel,
                        PMMonitorParameterType.GainReduction);
                    break;
                case CircuitIndications.LoadStatus:
                    result = PMAmplifierSVTableBasic.GetMonitorParameter((IVenueElementKey) deviceKey, channel,
                        PMMonitorParameterType.LoadImpedance);
                    break;
                case CircuitIndications.HFHeadroom:
                case CircuitIndications.LFHeadroom:
                    result = PMAmplifierSVTableBasic.GetMonitorParameter((IVenueElementKey) deviceKey, channel,
                        PMMonitorParameterType.DSPTemperature);
                    break;
                case CircuitIndications.AmpTemp2:
                case CircuitIndications.AmpTemp1:
                    result = PMAmplifierSVTableBasic.GetMonitorParameter((IVenueElementKey) deviceKey, 1,
                        PMMonitorParameterType.LowFrequencyHeadroom);
                    break;
                case CircuitIndications.InputPriority:
                    result = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel,
                        PMMonitorParameterType.InputPriority);
                    break;
                case CircuitIndications.AesStatus:
                    result = GetAESStatusStateVariable(deviceKey, channel);
                    break;
                case CircuitIndications.AesTrims:
                    result = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel,
                        PMMonitorParameterType.AESInput1ClockFrequency_AESTrims);
                    break;
                default:
                    if (MeterControlsCreationHelper.Instance.IsInputMeter)
                    {
                        if (MeterControlsCreationHelper.Instance.IsRMS)
                        {
                            result = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel,
                                PMMonitorParameterType.InputRmsLevel);
                        }
                        else
                        {
                            result = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel,
                                PMMonitorParameterType.InputAverageLevel);
                        }
                    }
                    else
                    {
                        if (MeterControlsCreationHelper.Instance.IsRMS)
                        {
                            result = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel,
                                PMMonitorParameterType.OutputRmsLevel);
                        }
                        else
                        {
                            result = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel,
                                PMMonitorParameterType.OutputAverageLevel);
                        }
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Used when isSecondaryParam is true. Load status, input priority, AES status and AES
        /// trims each have their own parameter; everything else, including meters marked as gain
        /// reduction, reads SystemStatus.
        /// </summary>
        private StateVariable GetSecondaryStateVariableForChannel(IVenueElementKey deviceKey, int channel)
        {
            if (CircuitDisplay == CircuitIndications.LoadStatus)
            {
                return PMAmplifierSVTableBasic.GetMonitorParameter((IVenueElementKey)deviceKey, channel, PMMonitorParameterType.LoadStatus);
            }
            if (CircuitDisplay == CircuitIndications.InputPriority)
            {
                return PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel, PMMonitorParameterType.InputPriority);
            }
            if (CircuitDisplay == CircuitIndications.AesStatus)
            {
                return PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel, PMMonitorParameterType.AESInputStatus);
            }
            if (CircuitDisplay == CircuitIndications.AesTrims)
            {
                return PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel, PMMonitorParameterType.AESInput1ClockFrequency_AESTrims);
            }
            return PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel, PMMonitorParameterType.SystemStatus);
        }

        /// <summary>
        /// Reads the channel's input source entries in order and returns at the first entry whose
        /// value names AES inputs 1 or 2, status on channel 1, or AES inputs 3 or 4, status on
        /// channel 3. The cast to StateVariable is used without a null check. When nothing matches
        /// the result is null, and PopulateSVList then adds no item.
        /// </summary>
        private StateVariable GetAESStatusStateVariable(IVenueElementKey deviceKey, int channel)
        {
            var svs = PMAmplifierSVTableBasic.GetInputSourceData(deviceKey, channel);
            for (int i = 0; i < svs.Pairs.Length; ++i)
            {
                var sv = svs.Pairs[i].Key as StateVariable;
                string unitString = sv.ParameterValue;
                if (unitString == "AES Input 1" || unitString == "AES Input 2" || unitString == "AES Input 1 + AES Input 2" || unitString == "AES Inputs 1 + 2" || unitString == "AES with Analog Fallback" || unitString == "AES Only")
                {
                    return PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, 1, PMMonitorParameterType.AESInputStatus);
                }
                else if (unitString == "AES Input 3" || unitString == "AES Input 4" || unitString == "AES Input 3 + AES Input 4" || unitString == "AES Inputs 3 + 4")
                {
                    return PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, 3, PMMonitorParameterType.AESInputStatus);
                }
            }
            return null;
        }


        #endregion

        #endregion

        #region Helpers

        /// <summary>
        /// The first bandpass's type decides the size, chosen by column width. Example: Amplifier
        /// with width 600 over 3 columns gives 200, which is over 160, so 112. An empty list
        /// returns the default. Zero controls makes the double division infinite, which selects the
        /// largest size for each type.
        /// </summary>
        public static double SetLabelFontSize(int numberOfControls, double width, List<IBandpass> bandpasses)
        {
            if (bandpasses.Count == 0) return DefaultFontSize;

            var colWidth = width / numberOfControls;

            switch (bandpasses[0].Type)
            {
                case BandpassChannelTypes.Amplifier:
                    return colWidth > 160 ? 112 : 96;
                case BandpassChannelTypes.CrossoverLow:
                case BandpassChannelTypes.CrossoverHigh:
                    if (colWidth > 120) return 96;
                    if (colWidth > 100) return 80;
                    return 60;
                case BandpassChannelTypes.Limiter:
                    return colWidth > 160 ? 52 : 36;
                case BandpassChannelTypes.HiPassFilter:
                case BandpassChannelTypes.LoPassFilter:
                    if (colWidth > 100) return 80;
                    return 60;
                case BandpassChannelTypes.DelayAmplifier: // Full on delay control, so like 1 qsubranged view, except width is divided
                case BandpassChannelTypes.DelayLimiter: // so use short string i.e. just number and no unit or even letter
                    if (colWidth > 150) return 46;
                    return colWidth > 100 ? 38 : 30;
                case BandpassChannelTypes.GainControl: // all in small box so smaller characters needed and one per row
                    return colWidth > 200 ? DefaultFontSize : 62;
                case BandpassChannelTypes.Mute:
                case BandpassChannelTypes.PolarityInvert:
                    return colWidth > 200 ? 120 : 80;
                case BandpassChannelTypes.Eq:
                    return colWidth > 350 ? 96 : 64;
                case BandpassChannelTypes.Delay: 
                    if (colWidth > 350) return 96;
                    return colWidth > 320 ? 80 : 70;
                default:
                    return DefaultFontSize;
            }
        }


        /// <summary>
        /// GainControl uses 50 above a 250 column width and 45 otherwise. Every other type steps
        /// down a width ladder. Example: width 400 over 3 columns gives about 133, which is over
        /// 130, so 42.
        /// </summary>
        public static double SetImpedanceLabelFontSize(int numberOfControls, double width, List<IBandpass> bandpasses)
        {
            if (bandpasses.Count == 0) return DefaultFontSize;
            bool checkImpedance = false;
            var colWidth = width / numberOfControls;

            switch (bandpasses[0].Type)
            {
                case BandpassChannelTypes.GainControl:
                    return colWidth > 250 ? 50 : 45;
                default:
                    checkImpedance = true;
                    break;
            }
            if (checkImpedance)
            {
                if (colWidth > 200) return 72;
                if (colWidth > 160) return 62;
                if (colWidth > 140) return 50;
                if (colWidth > 130) return 42;
                if (colWidth > 120) return 40;
                if (colWidth > 110) return 37;
                return colWidth > 100 ? 34 : 30;
            }
            return 30;
        }
        #endregion

        #region INotifyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is checked for null before it is invoked, so raising a change with no
        /// listeners does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region ISimpleSelectable members

        /// <summary>
        /// Selecting the cell needs no action here; only Unselect reacts.
        /// </summary>
        public void Select()
        {
        }

        /// <summary>
        /// Finds the element under the mouse and whether it lies inside a BandpassControlView.
        /// Bandpasses are unselected when the mute mediator is not used for muting, or when it is
        /// in solo selection and the click landed inside a bandpass view.
        /// </summary>
        public void Unselect()
        {
            var controlBeingSelected = Mouse.DirectlyOver as DependencyObject;
            var inSoloSelection = controlBeingSelected.VisualTree().TryFindParent<BandpassControlView>() != null;

            if (!MuteMediator.Instance.IsUsedForMuting || (MuteMediator.Instance.IsSoloSelection && inSoloSelection))
            {
                BandpassContainer.UnselectBandpasses();
            }
        }
        #endregion

        #region IHandleModeChanged members
        /// <summary>
        /// The message content is not read; the mode is taken from the state machine again in
        /// UpdateVisibility.
        /// </summary>
        public void Handle(IModeChangedMessage message)
        {
            if (_stateMachine == null) return;
            UpdateVisibility();
        }

        #endregion

        #region Classes

        /// <summary>
        /// Pairs an indication with the meter map built for it and owns that map. Dispose releases
        /// the map once and then nulls it, so a second call does nothing.
        /// </summary>
        public class CircuitDisplayArgs : IDisposable
        {
            public CircuitDisplayArgs(CircuitIndications indications, QMeterMapViewModel meterMap)
            {
                _indications = indications;
                _meterMap = meterMap;
            }

            private readonly CircuitIndications _indications;
            private QMeterMapViewModel _meterMap;

            public CircuitIndications Indications
            {
                get { return _indications; }
            }

            public QMeterMapViewModel MeterMap
            {
                get { return _meterMap; }
            }

            public void Dispose()
            {
                if (_meterMap != null)
                {
                    _meterMap.Dispose();
                    _meterMap = null;
                }
            }
        }
        #endregion


    }
}
