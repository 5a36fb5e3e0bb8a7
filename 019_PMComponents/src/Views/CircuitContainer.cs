/*
 * Overlays a canvas of circuit controls on a grid of device views and rebuilds them whenever the
 * view model, circuit display type or layout changes. Refresh turns the view model's device
 * positions into ViewMatrix, then AddCircuitControls picks a parameter builder by CircuitTypeShown
 * and adds one CircuitContainerControl, or a popup wrapping it, per parameter set to this canvas
 * or to TopControlContainer. The state-variable lists are cleared and refilled while parameters
 * are built, before any control exists, and each control receives the same list instances.
 * Dependency property callbacks, event aggregator messages, visibility changes and node online or
 * offline events lead either to a full rebuild or to a meter-only update. Dispose removes every
 * subscription the constructor made and disposes the child controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Caliburn.Micro;
using Components;
using Components.Interfaces;
using Components.ViewModels;
using Foundation;
using Foundation.Enumerations;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using PMControls.ViewModels;
using PMControls.Views;
using Utilities;

namespace PMComponents.Views
{
	/// <summary>
	/// Handles three aggregator messages: meter kind changes update meters in place, while meter
	/// type changes and control-sync completion rebuild the controls.
	/// </summary>
	public class CircuitContainer :
		Canvas,
		IDisposable,
		IHandle<PMMeterKindChangeEvent>,
		IHandle<PMMeterTypeChangeEvent>,
		IHandle<PMOpenForControlSyncCompleteEvent>
	{
		/// <summary>
		/// Jagged grid indexed [stack][slot]; the outer length comes from StackCount and each inner
		/// length from GetSlotCount, so stacks may differ in length. A null entry means no
		/// positioned device in that slot. The builders below call each outer entry a "column".
		/// </summary>
		private ContainerCell[][] ViewMatrix { get; set; }

		/// <summary>
		/// When set, top-level spinner controls go into this panel's children instead of the
		/// canvas, and RemoveCircuitControls clears and disposes them too.
		/// </summary>
		private static readonly DependencyProperty TopControlContainerProperty =
			DependencyProperty.Register("TopControlContainer", typeof(StackPanel), typeof(CircuitContainer));

		/// <summary>
		/// The flag's value is never read; a change of value only triggers a refresh. WPF runs the
		/// callback only when the effective value changes, so setting the same value twice
		/// refreshes once.
		/// </summary>
		private static readonly DependencyProperty RefreshFlagProperty =
			DependencyProperty.Register("RefreshFlag", typeof(bool), typeof(CircuitContainer),
				new PropertyMetadata(RefreshFlag_PropertyChangedCallback));

		/// <summary>
		/// Resolved from the service locator in the constructor and unsubscribed in Dispose.
		/// </summary>
		private readonly IEventAggregator _events;
		/// <summary>
		/// The same list instance is handed to every circuit control, so a clear and refill in
		/// GetCircuitParameters is seen by controls created afterwards.
		/// </summary>
		private readonly List<IStateVariableItem> _coarseDelaySVs = new List<IStateVariableItem>();
		private readonly List<IStateVariableItem> _coarseDelayBypassSVs = new List<IStateVariableItem>();
		/// <summary>
		/// Passed to each circuit control and checked by the visibility handler to ignore changes
		/// during the auto-level paste dialogs.
		/// </summary>
		private readonly IStateMachine _stateMachine;
		private readonly List<IStateVariableItem> _arrayVolumeControlSVs = new List<IStateVariableItem>();
		private readonly List<IStateVariableItem> _AESTrimsControlSVs = new List<IStateVariableItem>();
		/// <summary>
		/// Keyed by circuit Id; each list collects the fine delay or attenuation state variables of
		/// that circuit's bandpasses, from this container and from its aliased arrays.
		/// </summary>
		private readonly Dictionary<int, List<IStateVariableItem>> _fineDelayOrAttenuationSVs = new Dictionary<int, List<IStateVariableItem>>();

		/// <summary>
		/// Set at the end of Dispose; queued refreshes and the static refresh path check it so they
		/// do nothing after disposal.
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Selects which parameter builder and display content Refresh uses; any change triggers a
		/// refresh through RefreshCircuitContainer.
		/// </summary>
		private static readonly DependencyProperty CircuitTypeShownProperty =
			DependencyProperty.Register("CircuitTypeShown", typeof (CircuitIndications), typeof (CircuitContainer),
				new PropertyMetadata(CircuitTypeShown_PropertyChangedCallback));

		/// <summary>
		/// A change updates the existing meters without rebuilding the controls.
		/// </summary>
		private static readonly DependencyProperty RefreshMeterTypesProperty =
			DependencyProperty.Register("RefreshMeterTypes", typeof (MeterTypes), typeof (CircuitContainer),
				new PropertyMetadata(RefreshMeterTypes_PropertyChangedCallback));


		/// <summary>
		/// Like RefreshMeterTypes, but the update always runs synchronously.
		/// </summary>
		private static readonly DependencyProperty RefreshMeterAttributesProperty =
			DependencyProperty.Register("RefreshMeterAttributes", typeof(MeterAttributes), typeof(CircuitContainer),
				new PropertyMetadata(RefreshMeterAttributes_PropertyChangedCallback));

		/// <summary>
		/// Refresh is deferred while this is null; GetCenterLocation measures anchor positions in
		/// its coordinate space.
		/// </summary>
		private static readonly DependencyProperty ParentViewProperty =
			DependencyProperty.Register("ParentView", typeof (UIElement), typeof (CircuitContainer));

		private static readonly DependencyProperty ParentModelProperty =
			DependencyProperty.Register("ParentModel", typeof (INodeCollection), typeof (CircuitContainer));

        /// <summary>
        /// One occupied grid slot: the device view model, its view element (null when the view
        /// model is not IViewAware), the circuit at that grid position, its distributed-fill row
        /// and its horizontal padding. Values are fixed at construction.
        /// </summary>
        private class ContainerCell
		{
			public ContainerCell(IDeviceViewModel dvm, FrameworkElement ui, ICircuit circuit, int row, double padding = 0)
			{
				DeviceViewModel = dvm;
				VElement = ui;
				Circuit = circuit;
				// Holds the distributed-fill row from TryGetItemPosition, not the stack index;
				// GetAdjacentCells splits groups where this value changes.
				Row = row;
				// Total horizontal padding of the cell: zero outside distributed fill, otherwise
				// twice the configured padding.
				Padding = padding;
			}

			public IDeviceViewModel DeviceViewModel { get; private set; }
			public FrameworkElement VElement { get; private set; }
			public ICircuit Circuit { get; private set; }
			public int Row { get; private set; }
			public double Padding { get; private set; }
        }

		/// <summary>
		/// Border that hosts the component meter map; its selection members do nothing, so
		/// selecting it leaves its appearance unchanged.
		/// </summary>
		public class MeterMapBorder 
			: Border, ISimpleSelectable
		{
			public void Select()
			{
			}

			public void Unselect()
			{
			}
		}

		/// <summary>
		/// Margin on each side of a column; the empty-column stride is 600 + 3 * 2 = 606 units, so
		/// the first populated column at index 2 starts at x = 1212.
		/// </summary>
		public const int ColumnMarginSize = 3;
		public const int DefaultEmptyColumnWidth = 600;
		public const int DefaultEmptyColumnWidthPlusMargins = DefaultEmptyColumnWidth + ColumnMarginSize*2;
		/// <summary>
		/// Stores whether the refresh of this CircuitContainer has been delayed
		/// because it was not visible.  The refresh is deferred till visible.
		/// </summary>
		public bool DelayRefresh;

		/// <summary>
		/// Constructor.
		/// </summary>
		public CircuitContainer()
		{
			// if this is loaded at design-time, we don't want to do anything
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			// Both services come from the global locator; subscribing registers this instance for
			// the three IHandle messages until Dispose unsubscribes it.
			_stateMachine = ServiceLocator.Instance.GetService<IStateMachine>();
			_events = ServiceLocator.Instance.GetService<IEventAggregator>();
			_events.Subscribe(this);

			// Online and offline events share one handler, which re-evaluates meter visibility for
			// the node whose state changed.
			IsVisibleChanged += CircuitContainer_IsVisibleChanged;
			NodeCollectionManager.Instance.NodeOnline += Instance_NodeNetworkChanged;
			NodeCollectionManager.Instance.NodeOffline += Instance_NodeNetworkChanged;
		}

		/// <summary>
		/// Repeated calls do nothing once _disposed is set. In design mode it returns before
		/// unsubscribing, matching the constructor, which subscribed nothing there.
		/// </summary>
		public void Dispose()
		{
			if (_disposed) return;

			// if this is loaded at design-time, we don't want to do anything
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			_events.Unsubscribe(this);
			IsVisibleChanged -= CircuitContainer_IsVisibleChanged;
			NodeCollectionManager.Instance.NodeOnline -= Instance_NodeNetworkChanged;
			NodeCollectionManager.Instance.NodeOffline -= Instance_NodeNetworkChanged;

			// Child controls are disposed before the grid is dropped, so they release their
			// resources while the container is still intact.
			RemoveCircuitControls();

			ViewMatrix = null;

			_disposed = true;
		}

		/// <summary>
		/// Disposes and removes every child of the canvas and of the top control panel, including
		/// the meter-map border. Refresh calls it first, so no control from a previous layout
		/// survives a rebuild.
		/// </summary>
		public void RemoveCircuitControls()
		{
			// Attempt to dispose of any CircuitContainerControl's contained within
			foreach (UIElement element in Children)
			{
				if (element is IDisposable)
				{
					(element as IDisposable).Dispose();
				}
			}
			Children.Clear();
			
			if (TopControlContainer != null)
			{
				foreach (UIElement element in TopControlContainer.Children)
				{
					if (element is IDisposable)
					{
						(element as IDisposable).Dispose();
					}
				}
				TopControlContainer.Children.Clear();
			}	
		}

		/// <summary>
		/// Acts only when the node is known to the manager; unknown addresses are ignored.
		/// </summary>
		private void Instance_NodeNetworkChanged(IDetectedNode node)
		{
			Node n = NodeCollectionManager.Instance.GetNodeByAddress(node.NodeAddress);
			if (n != null)
			{
				UpdateMeterOnlineStatus(NodeCollectionManager.Instance.GetNodeByAddress(node.NodeAddress));
			}
		}

		/// <summary>
		/// Queues the refresh through the delegate invoker rather than rebuilding inside the layout
		/// pass that raised the event.
		/// </summary>
		private void CircuitContainer_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			QueuedDelegateInvoker.Instance.QueueDelegate(QueuedRefresh, this, null);
		}

		/// <summary>
		/// Walks every CircuitContainerControl that has a display map. System blocks use the
		/// any-node-online rule and ignore the given node; other blocks match meters by node
		/// address. Exceptions are logged per control so one failing control does not stop the
		/// rest.
		/// </summary>
		private void UpdateMeterOnlineStatus(Node n)
        {
            foreach (UIElement element in Children)
            {
                var circuitControl = element as CircuitContainerControl;
                if (circuitControl == null)
                    continue;

                if (circuitControl.CircuitDisplayMap == null)
                    continue;

                try
                {
                    //Is this a system block?  Then all meters on with just one node on
                    if (CircuitTypeShown == CircuitIndications.SubZero)
                        UpdateSystemMeterOnlineStatus(circuitControl);
                    else
                        UpdateCircuitMeterOnlineStatus(n, circuitControl);
                }
                catch (Exception ex)
                {
                    TelnetLog.Fail(ex.ToString());
                }

            }
        }

	    /// <summary>
	    /// Shows or hides only the meters whose primary state variable lives on node n, following
	    /// that node's online flag; meters without a primary are left as they are.
	    /// </summary>
	    private void UpdateCircuitMeterOnlineStatus(Node n, CircuitContainerControl circuitContainerControl)
	    {
            foreach (var meter in circuitContainerControl.CircuitDisplayMap.MeterMap.Meters)
            {
                if (meter.Primary != null && meter.Primary.iAddr.node == n.Address)
                    meter.ShowMeterMap(n.Online);
            }
	    }

        /// <summary>
        /// All-or-nothing rule: the scan stops at the first state variable whose node is known and
        /// online, and then every meter is shown. For example, with three meters on nodes A, B and
        /// C and only C online, all three are shown; with none online, all are hidden.
        /// </summary>
        private void UpdateSystemMeterOnlineStatus(CircuitContainerControl circuitContainerControl)
        {
            bool bShowMap = false;
            foreach (var meter in circuitContainerControl.CircuitDisplayMap.MeterMap.Meters)
            {
                foreach (var var in meter.StateVariableItems)
                {
                    StateVariableItem svi = (StateVariableItem)var;

                    Node n = NodeCollectionManager.Instance.GetNodeByAddress(svi.NodeAddr);
                    if (n != null && n.Online)
                    {
                        bShowMap = true;
                        break;
                    }
                }
                if (bShowMap)
                    break;
                
            }

            foreach (var meter in circuitContainerControl.CircuitDisplayMap.MeterMap.Meters)
            {
                meter.ShowMeterMap(bShowMap);
            }
        }

		/// <summary>
		/// Gain-reduction meters get a red background with black text; other meters get a black
		/// background with lime text for input meters or blue for output meters, as reported by the
		/// creation helper.
		/// </summary>
		private void ApplyMeterBackgroundColor(QMeterMapViewModel.MeterMapItem meter, bool isGainReduction)
		{
			Color inOrOutColor = MeterControlsCreationHelper.Instance.IsInputMeter ? Colors.Lime : Colors.Blue;

			meter.OnlineBackground = isGainReduction ? Colors.Red : Colors.Black;
			meter.OnlineForeground = isGainReduction ? Colors.Black : inOrOutColor;
		}

		/// <summary>
		/// Uses ActualWidth once layout has given a width above 0.1. Before that, distributed fill
		/// sums width plus padding across the first stack (two 200-wide cells with padding 20 give
		/// 440) and falls back to ActualWidth if any slot there is empty; other containers use the
		/// first cell's width, or 0 if that slot is empty.
		/// </summary>
		private double TotalWidth
		{
			get
			{
				if (Math.Abs(ActualWidth) > 0.1)
				{
					return ActualWidth;
				}
				
				var viewModel = ViewModel as ICircuitableContainerViewModel;

				if (viewModel != null && viewModel.CircuitGridModel.IsDistributedFill)
				{
					double totalWidth = 0.0;
					for(int i = 0; i < ViewMatrix[0].Length; i++)
					{
						var cell = ViewMatrix[0][i];
						if (cell != null)
						{
							totalWidth += cell.DeviceViewModel.RectangleBounds.Width + cell.Padding;
						}
						else
						{
							return ActualWidth;
						}
					}

					return totalWidth;
				}
				
				ContainerCell containerCell = ViewMatrix[0][0];
				if (containerCell != null)
				{
					return containerCell.DeviceViewModel.RectangleBounds.Width;

				}
				return 0.0;

			}
		}

		/// <summary>
		/// Null when DataContext does not implement the interface; Refresh then removes the
		/// controls and stops.
		/// </summary>
		private IRackOrSpeakerCollectionViewModel ViewModel
		{
			get { return DataContext as IRackOrSpeakerCollectionViewModel; }
		}

		/// <summary>
		/// Steps run in a fixed order: suspension check, removal of old controls, data checks,
		/// deferral when not displayable, reset of collection delays, padding, grid construction,
		/// subwoofer detection and finally control creation. The parameter builders rely on
		/// ViewMatrix having been rebuilt first.
		/// </summary>
		public void Refresh()
		{
			// While either suspension is active the existing controls stay, and DelayRefresh is
			// not set, so nothing reruns when the suspension ends.
			if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.CircuitContainerRefresh) ||
			    SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.CircuitContainerSizeRefresh))
			{
				return;
			}

			// Controls are removed before the validity checks, so a refresh with no usable devices
			// leaves the canvas empty.
			RemoveCircuitControls();


			if (ViewModel == null || ViewModel.ContainedDeviceVMs == null || ViewModel.ContainedDeviceVMs.Count == 0 || ViewModel.ContainedDeviceVMs.All(c => c == null) || _disposed)
			{
				return;
			}

			// && binds tighter than ||: the refresh is deferred when there is no parent view, the
			// type is None, the visibility is Hidden (neither Visible nor Collapsed), or both
			// dimensions are under 25. DelayRefresh lets the visibility handler retry once the
			// container is shown.
			if (ParentView == null || CircuitTypeShown == CircuitIndications.None || Visibility != Visibility.Visible &&
			    Visibility != Visibility.Collapsed || ActualHeight < 25 && ActualWidth < 25)
			{
				DelayRefresh = true;
				return;
			}

			// Clears the collection's master and fine delay entries before the controls are
			// rebuilt.
			var collectionVm = DataContext as SpeakerCollectionBaseViewModel;
			if (collectionVm != null)
			{
				collectionVm.MasterDelay = null;
				collectionVm.FineDelays = new List<MasterDelayViewModel>();
			}


			// Padding applies only to distributed fill and is doubled to cover both sides, so a
			// configured padding of 10 gives each cell a Padding of 20.
			double padding = 0.0;
			var distFill = ViewModel as DistributedFillViewModel;

		    if (distFill != null)
		    {
		        padding = distFill.IsSideBySide
		            ? TeltaNexApplication.SideBySidePadding
		            : TeltaNexApplication.DistributedFillPadding;

                padding *= 2;
		    }
				

			bool containsSubwoofers = false;
			// Cleared only once the refresh actually goes ahead, so a deferred refresh keeps the
			// flag set.
			DelayRefresh = false;

			ViewMatrix = new ContainerCell[ViewModel.StackCount][];
			for (int i = 0; i < ViewMatrix.Length; i++)
			{
				ViewMatrix[i] = new ContainerCell[ViewModel.GetSlotCount(i)];
			}

			foreach (var vm in ViewModel.ContainedDeviceVMs)
			{
				var dev = (IDeviceViewModel)vm;
				if (dev == null)
				{
					continue;
				}

				int rackRow = 0;
				int column = 0;
				int distFillRow = 0;

				// Devices the view model cannot place are skipped and their slots stay null.
				// rackRow indexes the outer array and column the inner one.
				bool gotPosition = ViewModel.TryGetItemPosition(dev.Model, ref rackRow, ref column, ref distFillRow);

				if (!gotPosition)
				{
					continue;
				}

				IDeviceViewModel viewModel = dev;
				var viewAwareElement = dev as IViewAware;
				// A view model that is not IViewAware gives a null view; later builders skip any
				// group that contains such a cell.
				var view = viewAwareElement != null ? viewAwareElement.GetView() as FrameworkElement : null;
				var newCell = new ContainerCell(viewModel, view, ViewModel.CircuitModel.GetCircuitAtPosition(rackRow, column), distFillRow, padding);

				ViewMatrix[rackRow][column] = newCell;
				// Becomes true at the first placed circuit with a subwoofer bandpass, and later
				// cells are no longer checked.
				if (newCell.Circuit != null && !containsSubwoofers)
				{
					containsSubwoofers = newCell.Circuit.Bandpasses.Any(x => x.IsSubwooferType);
				}
			}

			AddCircuitControls(containsSubwoofers);
		}

		/// <summary>
		/// Matches the delegate shape of the queued invoker; the disposal check matters because the
		/// queued call may run after Dispose.
		/// </summary>
		public void QueuedRefresh(object data)
		{
			if (_disposed) return;

			Refresh();
		}

		public StackPanel TopControlContainer
		{
			get { return (StackPanel)GetValue(TopControlContainerProperty); }
			set { SetValue(TopControlContainerProperty, value); }
		}

		public bool RefreshFlag
		{
			get { return (bool)GetValue(RefreshFlagProperty); }
			set { SetValue(RefreshFlagProperty, value); }
		}

		private static void RefreshFlag_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RefreshCircuitContainer(d);
		}

		public CircuitIndications CircuitTypeShown
		{
			get { return (CircuitIndications)GetValue(CircuitTypeShownProperty); }
			set { SetValue(CircuitTypeShownProperty, value); }
		}

		private static void CircuitTypeShown_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RefreshCircuitContainer(d);
		}

		/// <summary>
		/// Shared by both property callbacks. Disposed containers are ignored. While the speaker
		/// collection viewer refresh is suspended, only rack-model containers refresh. In
		/// performance manager mode the refresh is queued, otherwise it runs at once.
		/// </summary>
		private static void RefreshCircuitContainer(DependencyObject circuitContainer)
		{
			var container = circuitContainer as CircuitContainer;
			if (container == null || container._disposed)
				return;

			if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.SpeakerCollectionViewerRefresh) &&
				!(container.ParentModel is RackModel))
				return;

			if (ApplicationState.IsPerformanceManager)
				QueuedDelegateInvoker.Instance.QueueDelegate(container.QueuedRefresh, container, null);
			else
				container.Refresh();
		}

		public MeterTypes RefreshMeterTypes
		{
			get { return (MeterTypes)GetValue(RefreshMeterTypesProperty); }
			set { SetValue(RefreshMeterTypesProperty, value); }
		}

		/// <summary>
		/// Updates meters in place; it is queued in performance manager mode and runs immediately
		/// otherwise.
		/// </summary>
		public static void RefreshMeterTypes_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var circuitContainer = d as CircuitContainer;
			if (circuitContainer != null)
			{
				if (ApplicationState.IsPerformanceManager)
					QueuedDelegateInvoker.Instance.QueueDelegate(circuitContainer.QueuedRefreshViewModels, circuitContainer, null);
				else
					circuitContainer.UpdateSystemOrComponentMeters();
			}
		}

		public MeterAttributes RefreshMeterAttributes
		{
			get { return (MeterAttributes)GetValue(RefreshMeterAttributesProperty); }
			set { SetValue(RefreshMeterAttributesProperty, value); }
		}

		public static void RefreshMeterAttributes_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var circuitContainer = d as CircuitContainer;
			if (circuitContainer != null)
			{
				circuitContainer.UpdateSystemOrComponentMeters();
			}
		}

		private void QueuedRefreshViewModels(object data)
		{
			if (_disposed) return;

			UpdateSystemOrComponentMeters();
		}

		/// <summary>
		/// Skips controls without parameters or with fewer attached view models than bandpasses:
		/// three bandpasses and two attached items are skipped. For each meter item it refreshes
		/// the state variables, recolours it and re-evaluates online status; meters without a
		/// primary are hidden.
		/// </summary>
		private void UpdateSystemOrComponentMeters()
		{
			foreach (UIElement element in Children)
			{
				var circuitControl = element as CircuitContainerControl;
				if (circuitControl == null)
					continue;

				if (circuitControl.Parameters == null || circuitControl.AttachedViewModels.Count <= 0 ||
				    circuitControl.AttachedViewModels.Count < circuitControl.Parameters.NumberOfBandpasses)
				{
					continue;
				}

				foreach (var attachedViewModel in circuitControl.AttachedViewModels)
				{
					var meter = attachedViewModel as QMeterMapViewModel.MeterMapItem;
					if (meter == null)
						continue;

					bool isGainReduction = meter.IsGainReduction;
					circuitControl.RefreshViewModelStateVariables(meter, meter.BandpassIndex, isGainReduction);
					ApplyMeterBackgroundColor(meter, isGainReduction);

					// Each call walks every circuit control on the canvas, not only the current
					// one.
					if (meter.Primary != null)
						UpdateMeterOnlineStatus(NodeCollectionManager.Instance.GetNodeByAddress(meter.Primary.iAddr.node));
                    else
                        meter.ShowMeterMap(false);

					// refresh gain reduction display
					meter.IsGainReduction = isGainReduction;
				}
			}
		}

		public UIElement ParentView
		{
			get { return (UIElement)GetValue(ParentViewProperty); }
			set { SetValue(ParentViewProperty, value); }
		}

		/// <summary>
		/// Reads the current view model's Model, so every ParentModel check in this class follows
		/// the DataContext.
		/// </summary>
		public INodeCollection ParentModel
		{
			get { return ViewModel.Model; }
			set { SetValue(ParentModelProperty, value); }
		}

		/// <summary>
		/// True only when the model is a PMArrayModel flagged as mirrored; this switches
		/// CreateDelayOrInputAttenuationParameters to outer-to-inner pairing.
		/// </summary>
		private bool IsMirrored
		{
			get
			{
				var array = ViewModel.Model as PMArrayModel;
				return array != null && array.IsMirrored;
			}
		}
      
		/// <summary>
		/// Zero when the model does not expose circuits; the delay, volume and AES builders are
		/// skipped in that case.
		/// </summary>
		public int CircuitCount
		{
			get
			{
				var container = ViewModel.Model as IHaveICircuits;
				
				if (container == null)
					return 0;
				
				return container.GetCircuits().Count;
			}
		}

		/// <summary>
		/// False when the view model does not implement IIsRotated.
		/// </summary>
		private bool IsRotated
		{
			get
			{
				var rotated = ViewModel as IIsRotated;
				if (rotated == null)
				{
					return false;
				}
				return rotated.IsRotated;
			}
		}

	

		/// <summary>
		/// Rack view models take the simplified path. Otherwise the controls are built under a
		/// ContainerAddingControls suspension, which the using block lifts even if a step throws.
		/// Each control gets the shared state-variable lists, then either generated content or the
		/// shared meter map, a target panel, an optional popup wrapper and initial meter
		/// visibility.
		/// </summary>
		private void AddCircuitControls(bool containsSubwoofers)
		{
			var circuitParameters = GetCircuitParameters(containsSubwoofers);

			if (circuitParameters.Count == 0)
				return;

			if (ViewModel is IPMVRackViewModel)
			{
				AddRackCircuitControls(circuitParameters);
				return;
			}

			using (new SuspendAction(SuspendAction.SuspendActionType.ContainerAddingControls))
			{
			    PopulateAttenuationOrLevelShadingSVsAcrossArrays();

				// Non-null only for the NODE type with a nonzero width; in that case every control
				// shares this one meter map instead of generating its own content.
				var componentMetersBitmap = CreateComponentMetersBitmap();
				foreach (var parameters in circuitParameters)
				{
					ICircuitableContainerViewModel parent = DataContext as ICircuitableContainerViewModel;

					var circuitContainerControl = new CircuitContainerControl(parameters, parent, _stateMachine);
					circuitContainerControl.CoarseDelayStateVariableList = _coarseDelaySVs;
				    circuitContainerControl.FineDelayOrAttenuationSVs = _fineDelayOrAttenuationSVs;
					circuitContainerControl.ArrayVolumeControlSVs = _arrayVolumeControlSVs;
					circuitContainerControl.AESTrimsControlSVs = _AESTrimsControlSVs;

					if (componentMetersBitmap == null)
					{
						circuitContainerControl.SetCircuitDisplayAndGenCircuitContent(CircuitTypeShown);
					    // Width and height are swapped after the content is generated but before
					    // MakePopupButtonIfNecessary reads them, so the popup sizing sees the
					    // rotated dimensions.
					    if (IsRotated)
					    {
					        var width = parameters.Width;
                            parameters.Width = parameters.Height;
					        parameters.Height = width;
					    }
						
					}
					else
					{
						circuitContainerControl.CircuitDisplayMap = new CircuitContainerControl.CircuitDisplayArgs(CircuitTypeShown, componentMetersBitmap);
					}
					
					UIElementCollection circuitContainerCollection = Children;
					
					// Top-level spinners go to the top panel when there is one; without it they
					// are placed on the canvas like the other controls.
					if (TopControlContainer != null && parameters.IsTopLevelSpinner)
					{
						circuitContainerCollection = TopControlContainer.Children;
					}

					circuitContainerControl.UpdateVisibility();

					var container = ParentModel as CircuitableGriddedNodeCollection;
					var distFill = ViewModel as IIsRotated;
					// When a popup is returned it wraps the control, and only the popup is added
					// to the panel.
					var popup = MakePopupButtonIfNecessary(circuitContainerControl, CircuitTypeShown, parameters, container, distFill);

					if (popup != null)
						circuitContainerCollection.Add(popup);
					else
						circuitContainerCollection.Add(circuitContainerControl);

					if (circuitContainerControl.CircuitDisplayMap != null && circuitContainerControl.CircuitDisplayMap.MeterMap != null &&
					    circuitContainerControl.CircuitDisplayMap.MeterMap.Meters != null)
					{
						foreach (var meter in circuitContainerControl.CircuitDisplayMap.MeterMap.Meters)
						{
							// Each meter with a primary triggers a full visibility pass over all
							// controls for that meter's node.
							if (meter.Primary != null) // null if secondary
								UpdateMeterOnlineStatus(NodeCollectionManager.Instance.GetNodeByAddress(meter.Primary.iAddr.node));
                            else
                                meter.ShowMeterMap(false);
						}
					}
				}
			}

			// Runs once, after every control for this layout has been added.
			if (CircuitTypeShown == CircuitIndications.LogicSignal)
			{
				MuteMediator.Instance.MutingChange();
			}
		}

		/// <summary>
		/// Stacked-on-end needs both a subwoofer and a gridded container with InvertYAxis. For the
		/// delay, volume and AES types the shared state-variable lists are cleared and refilled
		/// here, which happens before AddCircuitControls creates any control that reads them.
		/// </summary>
		private List<CircuitControlParameters> GetCircuitParameters(bool containsSubwoofers)
		{
			var result = new List<CircuitControlParameters>();

			bool isDistributedFill = ViewModel.Model is DistributedFill;
			bool isStackedOnEnd = containsSubwoofers;
			var container = ViewModel.Model as CircuitableGriddedNodeCollection;

			if (container == null || !container.InvertYAxis)
				isStackedOnEnd = false;

			switch (CircuitTypeShown)
			{
				case CircuitIndications.ChannelSignalAttenuator:
					result = CreateDelayOrInputAttenuationParameters(isDistributedFill);
					break;

				case CircuitIndications.OutputNames:
				case CircuitIndications.LogicSignal:
				case CircuitIndications.NODE:
				case CircuitIndications.SpkrDetails:
				case CircuitIndications.Others:
				case CircuitIndications.SpkrEQLabel:
				case CircuitIndications.SpkrRefLabels:
				case CircuitIndications.SpkrOEM:
				case CircuitIndications.VacantOutputs:
					result = CreateCircuitParameters();
					break;

				case CircuitIndications.SubZero:
				case CircuitIndications.Graphs:
				case CircuitIndications.GraphsPopUp:
					// Distributed fill gets one block spanning the container; other containers get
					// one block per run of adjacent circuits.
					result = isDistributedFill ? CreateParametersForContainer() : CreateAdjacentCircuitParameters();
					break;

				case CircuitIndications.InBandType:
				case CircuitIndications.SpkrEQUIv:
					result = CreateParametersForContainer();
					break;

				case CircuitIndications.ArrayCoarseDelay:
				case CircuitIndications.ArrayFineDelay:
				case CircuitIndications.CableTypeDelay:
					// With no circuits the result stays empty and AddCircuitControls adds nothing.
					if (CircuitCount != 0)
					{
						result = CreateDelayParameters(isStackedOnEnd, isDistributedFill);
						_coarseDelaySVs.Clear();
						PopulateDelayOrAttenuationSVAcrossArrays(PMMonitorParameterType.CoarseDelay);

						_fineDelayOrAttenuationSVs.Clear();
						PopulateDelayOrAttenuationSVAcrossArrays(PMMonitorParameterType.FineDelay);
					}
					break;
                case CircuitIndications.ArrayVolume:
			    case CircuitIndications.ArraySoftLimiter:
					if (CircuitCount != 0)
					{
						result = CreateDelayParameters(isStackedOnEnd, isDistributedFill);
						_arrayVolumeControlSVs.Clear();
						PopulateArrayVolumeSVsAcrossArrays(PMMonitorParameterType.ArrayVolumePantherDanteChannel);
					}
					break;
				case CircuitIndications.AESTrims:
					if (CircuitCount != 0)
					{
						_AESTrimsControlSVs.Clear();
						result = CreateAESTrimsParameters();
						PopulateAESTrimsSVAcrossArrays();
					}
					break;

				default:
					result = CreateCircuitParameters();
					break;
			}
			return result;
		}

		/// <summary>
		/// Adds controls for all circuits less the dante or levelshading spinner.
		/// </summary>
		/// <param name="circuitParameters"></param>
		private void AddRackCircuitControls(IEnumerable<CircuitControlParameters> circuitParameters)
		{
			foreach (var parameters in circuitParameters)
			{
				// Rack controls get no parent view model and always generate their own content;
				// there is no popup, rotation swap or meter visibility pass here.
				var circuitContainerControl = new CircuitContainerControl(parameters, null, _stateMachine);
				circuitContainerControl.CoarseDelayStateVariableList = _coarseDelaySVs;
                circuitContainerControl.FineDelayOrAttenuationSVs = _fineDelayOrAttenuationSVs;
				circuitContainerControl.ArrayVolumeControlSVs = _arrayVolumeControlSVs;
				circuitContainerControl.AESTrimsControlSVs = _AESTrimsControlSVs;
				circuitContainerControl.SetCircuitDisplayAndGenCircuitContent(CircuitTypeShown);

				Children.Add(circuitContainerControl);
			}
		}

        /// <summary>
        /// Hacking together fine delay / attenuation SVs for just this special spinner.
        /// </summary>
	    private void PopulateAttenuationOrLevelShadingSVsAcrossArrays()
	    {
	        // Only the attenuator and soft limiter types replace the per-circuit map contents with
	        // attenuation-level state variables before the controls are created.
	        if (CircuitTypeShown == CircuitIndications.ChannelSignalAttenuator || CircuitTypeShown == CircuitIndications.ArraySoftLimiter)
	        {
	            _fineDelayOrAttenuationSVs.Clear();
	            PopulateDelayOrAttenuationSVAcrossArrays(PMMonitorParameterType.AttenuationLevel);
	        }
	    }

	    /// <summary>
	    /// Sized to TotalWidth by ActualHeight with a fully transparent colour. The border is added
	    /// before any circuit control, so with equal Z index it draws beneath them.
	    /// </summary>
	    private QMeterMapViewModel CreateComponentMetersBitmap()
		{
			if (CircuitTypeShown != CircuitIndications.NODE || !(Math.Abs(TotalWidth) > 0.001)) return null;

			var vm = new QMeterMapViewModel((int)TotalWidth, (int)ActualHeight, null, Color.FromArgb(0, 0, 0, 0));
			var map = new PMControls.Views.QMeterMap();
			map.Container.Children.Add(vm.Map);

			var border = new MeterMapBorder();
			border.BorderThickness = new Thickness(12);
			border.Child = map;
			Children.Add(border);

			return vm;
		}
		
		/// <summary>
		/// Ignored while either auto-level paste dialog mode is active. When shown, the container
		/// moves above its siblings in the parent panel and runs any deferred refresh on idle; when
		/// hidden, it moves below them.
		/// </summary>
		private void CircuitContainer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (_stateMachine != null)
			{
				if (_stateMachine.IsInMode(PMModeFunctions.AutoLevelSVPasteDialog) || _stateMachine.IsInMode(PMModeFunctions.AutoLevelSVPasteProgressDialog))
				{
					return;
				}
			}
			if ((bool)e.NewValue)
			{
				SetZIndex(this, 1);

				if (DelayRefresh)
				{
					IdleMethodManager.Queue(Refresh);
				}
			}
			else
			{
				SetZIndex(this, -1);
			}
		}


		/// <summary>
		/// Only InBandType and SpkrEQUIv can get a popup. The content's natural size and the
		/// parameter bounds are both scaled by the type's multiples. No popup is made when the
		/// control uses a viewbox or the content fits, unless it is a speaker tuning control set to
		/// always launch as a popup.
		/// </summary>
		private CircuitPopupComboBox MakePopupButtonIfNecessary(CircuitContainerControl control, CircuitIndications indication, CircuitControlParameters parameters, CircuitableGriddedNodeCollection container, IIsRotated distFill)
		{
			string popupText;
			string hideText;
			double contentStretchMultipleWidth, contentStretchMultipleHeight;

			switch (indication)
			{
				case CircuitIndications.InBandType:
					popupText = "Show Input Selection";
					hideText = "Hide Input Selection";
					contentStretchMultipleWidth = 1;
				    contentStretchMultipleHeight = 1;
					break;

                case CircuitIndications.SpkrEQUIv:
					popupText = "Show Speaker Tuning";
					hideText = "Hide Speaker Tuning";
                    contentStretchMultipleWidth = 6.5;
				    contentStretchMultipleHeight = 6;
					break;

				default:
					return null;
			}
			// Measuring against infinite space makes DesiredSize report the content's
			// unconstrained natural size.
			control.CircuitContent.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

			double width = parameters.Width;
			double height = parameters.Height;

			//content stretched
			var preferredSize = control.CircuitContent.DesiredSize;
		    
            var preferredWidth = preferredSize.Width * contentStretchMultipleWidth;
			var preferredHeight = control.CircuitContent.DesiredSize.Height * contentStretchMultipleHeight;
		    // For rotated distributed fill both the preferred size and the space rectangle are
		    // swapped; circuitableBounds below is still built from the parameter values.
		    if (distFill != null && distFill.IsRotated)
		    {
		        double tempExceptionHeight = preferredHeight;
		        preferredHeight = preferredWidth;
		        preferredWidth = tempExceptionHeight;

		        double tempWidth = height;
                height = width;
		        width = tempWidth;
		    }

			var preferredSizeBounds = new Size(preferredWidth, preferredHeight);
           
			// Example for SpkrEQUIv: content 100 by 50 scales to 650 by 300, and parameters 120 by
			// 60 give bounds of 780 by 360, so the content fits and no popup is made.
			var circuitableBounds = new Size(parameters.Width*contentStretchMultipleWidth, parameters.Height*contentStretchMultipleHeight);
			var spaceLimitRectangle = new Rect(parameters.Location, new Size(width, height));

			var s = control.CircuitContent as SpeakerTuningControl;
			if (s == null || !s.AlwaysLaunchAsPopUp)
			{
				if ((control.IsUsingViewbox == true) || (preferredSizeBounds.Width <= circuitableBounds.Width &&
										preferredSizeBounds.Height <= circuitableBounds.Height))
				{
					return null;
				}	
			}
			
			return new CircuitPopupComboBox(spaceLimitRectangle, control, popupText, hideText, container);
		}

		/// <summary>
		/// Returns null when the model is not a gridded collection. Otherwise the first entry is
		/// the top-level spinner over every distinct circuit in the grid, followed by the per-group
		/// entries.
		/// </summary>
		private List<CircuitControlParameters> CreateDelayParameters(bool containsSubStack, bool isDistributedFill)
		{
			var container = ViewModel.Model as CircuitableGriddedNodeCollection;
			if (container == null) return null;
            var circuits =
                ViewMatrix.SelectMany(column => column.Select(cell => cell != null ? cell.Circuit : null).Where(circuit => circuit != null)
                            .Distinct()).ToList();

            var result = new List<CircuitControlParameters>
			{
				AddTopLevelSpinner(circuits, containsSubStack, isDistributedFill)
			};
			result.AddRange(CreateDelayOrInputAttenuationParameters(isDistributedFill));

			return result;
		}

		/// <summary>
		/// Only the top-level spinner is produced, with both the sub-stack and distributed-fill
		/// flags false.
		/// </summary>
		private List<CircuitControlParameters> CreateAESTrimsParameters()
		{
			var container = ViewModel.Model as CircuitableGriddedNodeCollection;
			if (container == null) return null;
			var circuits = ViewMatrix.SelectMany(column => column.Select(cell => cell != null ? cell.Circuit : null).Where(circuit => circuit != null)
						.Distinct()).ToList();

			var result = new List<CircuitControlParameters>
			{
				AddTopLevelSpinner(circuits, false, false)
			};

			return result;
		}

		/// <summary>
		/// Creates the parameters of the top level spinner.
		/// </summary>
		private CircuitControlParameters AddTopLevelSpinner(List<ICircuit> circuits, bool containsSubStack, bool isDistributedFill)
		{
			var locationX = 0.0;
			var width = 0.0;
			var container = ViewModel.Model as CircuitableGriddedNodeCollection;
			TelnetLog.Assert(container != null);
			// Either flag widens the spinner from 350 to 350 + 175 = 525 and shows its enable
			// button.
			bool isStackedOnEnd = container.InvertYAxis || container.IsStackedOnEnd;
			GetCenterLocation(ref locationX, ref width);
			// The spinner sits at the origin of its target panel with a fixed height of 350.
			return new CircuitControlParameters(circuits)
			{
				Location = new Point(),
				Width = isStackedOnEnd ? 350 + 175 : 350,
				Height = 350,
				IsTopLevelSpinner = true,
				IsSubStackOrDistFill = containsSubStack || isDistributedFill,
				ShowEnableButton = isStackedOnEnd
			};
		}

		/// <summary>
		/// Creates one parameter object for each column in the circuit container.
		/// </summary>
		/// <returns></returns>
		private List<CircuitControlParameters> CreateDelayOrInputAttenuationParameters(bool isDistributedFill)
		{
			// Each stack's cells that have a circuit are grouped. Mirrored arrays pair cells from
			// the outside in, so five cells give (0,4), (1,3), (2). Other containers group by
			// circuit Id in order of first appearance.
			var result = new List<CircuitControlParameters>();
		    // adjacent cells are grouped by circuit
			foreach (ContainerCell[] column in ViewMatrix)
			{
		        var cells = column.Where(c => c != null && c.Circuit != null).ToList();
				if (cells.Count <= 0)
				    continue;

			    var groups = new List<List<ContainerCell>>();

		        if (IsMirrored)
		        {
                    var n = cells.Count;
                    var len = cells.Count / 2;
                    for (int i = 0; i < len; i++)
                        groups.Add(new List<ContainerCell>{cells[i], cells[n - i - 1]});

		            if (cells.Count % 2 != 0)
		                groups.Add(new List<ContainerCell> { cells[len] });
		        }
                else
                {
                    var circuitList = cells.Select(c => c.Circuit).Distinct().ToList();
                    groups.AddRange(circuitList.Select(circuit => cells.Where(c => c.Circuit.Id == circuit.Id).ToList()));
                }

			    // A parent that is not a gridded collection returns the results built so far at
			    // the first stack that has cells.
			    var container = ParentModel as CircuitableGriddedNodeCollection;
			    if (container == null)
			        return result;

                //for diff sized grid items, we just need 1 circuit
			    if (container.InvertYAxis && !container.IsStackedOnEnd && cells.All(cell => cell.Circuit.Bandpasses.All(bp => bp.IsSubwooferType)))
			    {
                    cells = cells.Where(c => c.Circuit.Bandpasses.Any(bp => bp.IsSubwooferType)).ToList();
                    var circuitList = cells.Select(c => c.Circuit).Distinct().ToList();
                    var parameters = new CircuitControlParameters(new List<ICircuit>(circuitList))
                    {
                        Width = cells.Min(d => Math.Min(d.DeviceViewModel.RectangleBounds.Width, d.DeviceViewModel.RectangleBounds.Width)),
                        Height = cells.Sum(d => d.DeviceViewModel.RectangleBounds.Height),
                        NumberOfDevices = cells.Count(),
                        Location = cells.First().VElement.TranslatePoint(new Point(0, 0), this),
                        IsSubStackOrDistFill = cells.Any(d => d.Circuit.Bandpasses.Any(x => x.IsSubwooferType)),
                        ShowEnableButton = false // do not show the button if individual circuit blocks                            
                    };

                    result.Add(parameters);
			    }
			    else
			    {
			        // Each group is split into runs of consecutive cells with the same Row. Every
			        // run gets its own bounds but lists all circuits of the whole group, and runs
			        // containing a cell without a view are skipped.
			        foreach (var group in groups)
			        {
			            var allAdjacentCells = GetAdjacentCells(group);
			            var allAdjacentCircuits = allAdjacentCells.SelectMany(grp => grp.Select(c => c.Circuit)).Distinct().ToList();

			            foreach (var group2Cells in allAdjacentCells)
			            {
			                if (group2Cells.Any(c => c.VElement == null))
			                    continue;

			                var parameters = new CircuitControlParameters(new List<ICircuit>(allAdjacentCircuits));

			                parameters.Width = group2Cells.Min(d => Math.Min(d.DeviceViewModel.RectangleBounds.Width, d.DeviceViewModel.RectangleBounds.Width));
			                parameters.Height = group2Cells.Sum(d => d.DeviceViewModel.RectangleBounds.Height);
			                parameters.NumberOfDevices = group2Cells.Count();
			                parameters.Location = group2Cells.First().VElement.TranslatePoint(new Point(0, 0), this);
			                // Per cell: true when that cell has a subwoofer bandpass or the
			                // container is distributed fill, so any non-empty run in distributed
			                // fill is flagged.
			                parameters.IsSubStackOrDistFill =
			                    group2Cells.Any(d => d.Circuit.Bandpasses.Any(x => x.IsSubwooferType) || isDistributedFill);

			                result.Add(parameters);
			            }
			        }
			    }
			}
			return result;
		}

	    /// <summary>
	    /// Only neighbours in list order are merged; the inner loop advances i so the outer loop
	    /// resumes after each run. Rows 0, 0, 1, 0 give [c0, c1], [c2], [c3].
	    /// </summary>
	    private IEnumerable<List<ContainerCell>> GetAdjacentCells(List<ContainerCell> cells)
	    {
	        var result = new List<List<ContainerCell>>();
	        for (int i = 0; i < cells.Count; i++)
	        {
                var cellGroup = new List<ContainerCell> { cells[i] };

                while (i < cells.Count - 1 && cells[i + 1].Row == cells[i].Row)
                {
                    cellGroup.Add(cells[i++ + 1]);
                }

                result.Add(cellGroup);
	        }

	        return result;
	    }

		/// <summary>
		/// Creates one parameter object for each column in the circuit container.
		/// </summary>
		/// <returns></returns>
		private List<CircuitControlParameters> CreateCircuitParameters()
		{
			// Forces a layout pass so TranslatePoint and ActualWidth reflect the current
			// arrangement before positions are read.
			if (!IsArrangeValid)
			{
				UpdateLayout();
			}


			var result = new List<CircuitControlParameters>();

			var isDistributedFill = ViewModel.Model is DistributedFill;
			foreach (ContainerCell[] column in ViewMatrix)
			{
				var cells = column.Where(c => c != null && c.Circuit != null).ToList();

				// discover groups of cells with the same circuit
				for (int i = 0; i < cells.Count; i++)
				{
					var elements = new List<ContainerCell> { cells[i] };

					// Outside distributed fill, consecutive cells holding the same circuit
					// instance merge into one block; in distributed fill each cell gets its own
					// block.
					if (!isDistributedFill)
					{
						while (i < cells.Count - 1 && cells[i + 1].Circuit == cells[i].Circuit)
						{
							elements.Add(cells[i++ + 1]);
						}
					}
					if (elements.Any(c => c.VElement == null))
							continue;

					var parameters = new CircuitControlParameters(new List<ICircuit> { elements[0].Circuit });
					// Narrowest cell width, summed cell heights: cells of 200 by 100 and 180 by
					// 100 give 180 by 200.
					parameters.Width = elements.Min(d => d.DeviceViewModel.RectangleBounds.Width);
					parameters.Height = elements.Sum(d => d.DeviceViewModel.RectangleBounds.Height);
					parameters.NumberOfDevices = elements.Count();

					var cell = elements[0];

					var padding = 0.0;
					// Distributed fill shifts the block right by half the gap between the view's
					// actual width and the device rectangle: 240 and 200 shift it by 20.
					if (isDistributedFill)
					{
						padding = cell.VElement.ActualWidth - cell.DeviceViewModel.RectangleBounds.Width;
					}

					var topLeft = cell.VElement.TranslatePoint(new Point(0, 0), this);
					var elementVector = new Vector(padding / 2, 0);
					topLeft += elementVector;
					parameters.Location = topLeft;

					result.Add(parameters);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns parameters for a layer containing either a manifold or component graph row.
		/// </summary>
		/// <returns></returns>
		private List<CircuitControlParameters> CreateParametersForContainer()
		{
			// Builds a single block covering every circuit in the grid. For arrays each stack adds
			// its widest cell and the height is the tallest stack. For distributed fill each cell
			// adds the stack's running maximum width, each stack adds the margin, and the height
			// comes from the first populated cell.
			var circuits = new List<ICircuit>();
			var totalWidth = 0.0;
			var totalHeight = 0.0;
			var locationX = 0.0;

			var columnCount = 0;
			var isInvertYAxis = false;
			bool containsEmptyColumn = false;
			ContainerCell nonEmptyCell = null;
			var isStarted = false;

            for (int i = 0; i < ViewMatrix.Length; i++)
            {
                var columnArray = ViewMatrix[i];
                var columnHeight = 0.0;
                var columnWidth = 0.0;

                foreach (var cell in columnArray)
                {
                    if (cell == null)
                    {
                        containsEmptyColumn = true;
                        // Empty slots between the first populated cell and the last populated
                        // stack give the stack the default empty width of 600, which its later
                        // cells can only raise.
                        if (nonEmptyCell != null && !BeyondLastPopulatedSpeakerColumn(i))
                        {
                            columnWidth = DefaultEmptyColumnWidth;
                        }
                        continue;
                    }

                    if (nonEmptyCell == null)
                    {
                        // The first populated stack fixes columnCount and the x position 606 * i;
                        // arrays with a circuit add a margin, so i = 1 gives 609.
                        nonEmptyCell = cell; // grid order could start with > 0 index
                        columnCount = i;

                        locationX = DefaultEmptyColumnWidthPlusMargins*i;
                        // Chosen once, at the first populated cell, and it holds for the rest of
                        // the walk.
                        isStarted = ParentModel is DistributedFill;

                        var pmArray = ParentModel as PMArrayModel;
                        if (nonEmptyCell.Circuit != null && pmArray != null)
                        {
                            isInvertYAxis = pmArray.InvertYAxis;
                            locationX += ColumnMarginSize;
                        }

                        if (isStarted)
                        {
                            var cellRectangle = cell.DeviceViewModel.RectangleBounds;
                            totalHeight = cellRectangle.Height;
                        }
                    }

                    if (!circuits.Contains(cell.Circuit))
                    {
                        circuits.Add(cell.Circuit);
                    }

                    // In distributed fill the running maximum is what gets added: widths 100 then
                    // 80 in one stack add 100 + 100, and the stack margin makes 203.
                    columnWidth = Math.Max(columnWidth, cell.DeviceViewModel.RectangleBounds.Width + cell.Padding);

                    if (isStarted)
                    {
                        totalWidth += columnWidth;
                    }

                    if (!isStarted)
                    {
                        columnHeight += cell.DeviceViewModel.RectangleBounds.Height;
                    }
                }

                if (!isStarted)
                {
                    totalWidth += columnWidth;
                }
                else
                {
                    totalWidth += ColumnMarginSize;
                }

                totalHeight = Math.Max(totalHeight, columnHeight);
            }

            var result = new CircuitControlParameters(circuits);

            // An empty grid yields one block with no circuits rather than an empty list.
            if (nonEmptyCell == null)
            {
                return new List<CircuitControlParameters> {result};
            }

            // Removes the first cell's padding once from the accumulated width.
            totalWidth -= nonEmptyCell.Padding;

            // Zero padding with InvertYAxis adds one margin and then two more per later stack not
            // beyond the last populated one. With stacks 0 to 2 populated at slot 0 and stack 3
            // empty, that adds 3 + 6 + 6 = 15.
            if (Math.Abs(nonEmptyCell.Padding) < 0.001)
            {
                if (isInvertYAxis)
                {
                    totalWidth += ColumnMarginSize;
                    for (var j = columnCount + 1; j < ViewMatrix.Length; j++)
                    {
                        if (!BeyondLastPopulatedSpeakerColumn(j))
                        {
                            totalWidth += ColumnMarginSize * 2;
                        }
                    }
                }
            }

            if (circuits.Count <= 0)
                return new List<CircuitControlParameters>();

            var containerModel = ParentModel as PMArrayModel;
            if (containerModel != null)
            {
                if (containerModel.IsStackedOnEnd)
                {
                    // Stacked-on-end arrays with an empty slot anchor at the first populated
                    // cell's view; otherwise the computed x is used.
                    result.Location = containsEmptyColumn
                        ? nonEmptyCell.VElement.TranslatePoint(new Point(0, 0), this)
                        : new Point(locationX, 0);
                }
                else
                {
                    result.Location = new Point(locationX, 0);
                }
            }
            else
            {
                // Any other parent is handled as distributed fill; translating to itself leaves
                // the point unchanged, so the location is (padding, padding).
                var distFill = ParentModel as DistributedFill;

                var padVal = distFill.IsSideBySide ? TeltaNexApplication.SideBySidePadding : TeltaNexApplication.DistributedFillPadding;
                result.Location = TranslatePoint(new Point(padVal, padVal), this);
            }


            result.Width = totalWidth;
            result.Height = totalHeight;
            result.NumberOfDevices = 0; //this is used to differentiate from the sub zero case
            return new List<CircuitControlParameters> { result };
		}

		/// <summary>
		/// Looks only at slot 0 of each stack from index onwards and returns true when all of them
		/// are empty.
		/// </summary>
		private bool BeyondLastPopulatedSpeakerColumn(int index)
		{
			for (int i = index; i < ViewMatrix.Length; i++)
			{
				if (ViewMatrix[i][0] != null)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Creates a list of bounding rectangles for each group of adjacent circuits.
		/// </summary>
		private List<CircuitControlParameters> CreateAdjacentCircuitParameters()
		{
			// Walks each stack in order. A circuit that already has a block extends it, taking the
			// larger width and adding the height. A new circuit whose bandpass names match the
			// last new circuit in this stack joins that block and pulls its left edge to the
			// smaller x. Any other circuit starts a new block.
			if (!IsArrangeValid)
			{
				UpdateLayout();
			}
			var result = new List<CircuitControlParameters>();

			ICircuit lastCircuit = null;
			foreach (ContainerCell[] column in ViewMatrix)
			{
				foreach (ContainerCell cell in column)
				{
					if (cell == null)
						continue;

					var circuit = cell.Circuit;

					// Cells without a circuit or with circuit Id 0 add nothing.
					if (circuit == null || (circuit.Id == 0))
						continue;

					var param = result.Find(g => g.Circuits.Any(c => c.Id == cell.Circuit.Id));
					if (param != null)
					{
						param.Width = Math.Max(param.Width, cell.DeviceViewModel.RectangleBounds.Width);
						param.Height += cell.DeviceViewModel.RectangleBounds.Height;
					}
					else
					{
						if (!SameBandpasses(circuit, lastCircuit) || lastCircuit == null)
						{
							var newParam = new CircuitControlParameters(new List<ICircuit> { circuit })
							{
								Location = cell.VElement.TranslatePoint(new Point(0, 0), this),
								Width = cell.DeviceViewModel.RectangleBounds.Width
							};
							var padding = cell.VElement.ActualWidth - cell.DeviceViewModel.RectangleBounds.Width;
							newParam.Location = newParam.Location + new Vector(padding / 2, 0);

							newParam.Height += cell.DeviceViewModel.RectangleBounds.Height;
							newParam.NumberOfDevices = 0; //this is used to differentiate from the sub zero case

							result.Add(newParam);
							// lastCircuit changes only when a new block starts, so a chain of
							// matching circuits all joins the first block of the chain.
							lastCircuit = circuit;
						}
						else
						{
							var lastParam = result.Find(g => g.Circuits.Any(c => c.Id == lastCircuit.Id));
							var newCircuitLocation = cell.VElement.TranslatePoint(new Point(0, 0), this);
							var padding = cell.VElement.ActualWidth - cell.DeviceViewModel.RectangleBounds.Width;
							newCircuitLocation = newCircuitLocation + new Vector(padding / 2, 0);
							if (newCircuitLocation.X < lastParam.Location.X)
							{
								lastParam.Location = new Point(newCircuitLocation.X, lastParam.Location.Y);
							}
							lastParam.Circuits.Add(circuit);
							lastParam.Width = Math.Max(lastParam.Width, cell.DeviceViewModel.RectangleBounds.Width);
							lastParam.Height += cell.DeviceViewModel.RectangleBounds.Height;
						}
					}
				}
				// Reset per stack, so blocks join across stacks only through an identical circuit
				// Id.
				lastCircuit = null;
			}

			return result;
		}

		/// <summary>
		/// False for a null input or differing bandpass counts. Names are compared only where both
		/// bandpasses at the same index are SpeakerBandpass; any other pair counts as matching.
		/// </summary>
		private bool SameBandpasses(ICircuit one, ICircuit two)
		{
			if (one == null || two == null) return false;

			if (one.NumberOfBandpasses != two.NumberOfBandpasses) return false;

			for (int ctr = 0; ctr < one.NumberOfBandpasses; ctr++)
			{
				var sb1 = one.Bandpasses[ctr] as SpeakerBandpass;
				var sb2 = two.Bandpasses[ctr] as SpeakerBandpass;

				if (sb1 != null && sb2 != null && sb1.Name != sb2.Name)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Anchors are the first populated cell in the first occupied stack and in the last one.
		/// Width is the left cell's width for a single stack, otherwise the sum of both widths. The
		/// x is centred between the left cell's left edge and the right cell's right edge in
		/// ParentView coordinates: edges at 100 and 900 with width 400 give 300. With no occupied
		/// cell the refs are left unchanged.
		/// </summary>
		private void GetCenterLocation(ref double locationX, ref double width)
		{
			var columnCount = ViewMatrix.GetLength(0);

			var anchorLeftCell = GetLeftAnchorCell(columnCount);
			var anchorRightCell = GetRightAnchorCell(columnCount);

			if (anchorLeftCell == null || anchorRightCell == null)
				return;

			width = columnCount.Equals(1) ? anchorLeftCell.DeviceViewModel.RectangleBounds.Width : anchorLeftCell.DeviceViewModel.RectangleBounds.Width + anchorRightCell.DeviceViewModel.RectangleBounds.Width;

			var leftMarkerCenter = anchorLeftCell.VElement.TranslatePoint(new Point(0, 0), ParentView).X;
			var rightMarkerCenter = anchorRightCell.VElement.TranslatePoint(new Point(anchorRightCell.DeviceViewModel.RectangleBounds.Width, 0), ParentView).X;
			locationX = ((leftMarkerCenter + rightMarkerCenter) / 2) - (width / 2);
		}

		/// <summary>
		/// Scans stacks from the first one and returns its first non-null slot.
		/// </summary>
		private ContainerCell GetLeftAnchorCell(int columnCount)
		{
			for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
			{
				foreach (ContainerCell cell in ViewMatrix[columnIndex])
				{
					if (cell != null) return cell;
				}
			}
			return null;
		}

		private ContainerCell GetRightAnchorCell(int columnCount)
		{
			for (int columnIndex = columnCount - 1; columnIndex >= 0; columnIndex--)
			{
				foreach (ContainerCell cell in ViewMatrix[columnIndex])
				{
					if (cell != null) return cell;
				}
			}
			return null;
		}

        /// <summary>
        /// Fills the lists from this container first and then from each aliased array, so the lists
        /// also hold the aliased arrays' state variables.
        /// </summary>
        private void PopulateDelayOrAttenuationSVAcrossArrays(PMMonitorParameterType parameterType)
        {
            var container = ParentModel as CircuitableGriddedNodeCollection;

            if (container == null)
                return;

            PopulateDelayOrAttenuationSVs(container, parameterType);

            foreach (CircuitableGriddedNodeCollection array in container.AliasedArrays)
            {
                PopulateDelayOrAttenuationSVs(array, parameterType);
            }
        }

		private void PopulateArrayVolumeSVsAcrossArrays(PMMonitorParameterType parameterType)
		{
			var container = ParentModel as CircuitableGriddedNodeCollection;

			if (container == null)
				return;

			PopulateArrayVolumeControlSVs(container, parameterType);

			foreach (CircuitableGriddedNodeCollection array in container.AliasedArrays)
			{
				PopulateArrayVolumeControlSVs(array, parameterType);
			}
		}

		/// <summary>
		/// Only the ArrayVolumePantherDanteChannel type adds entries; any other type leaves the
		/// list unchanged.
		/// </summary>
		private void PopulateArrayVolumeControlSVs(IHaveICircuits container, PMMonitorParameterType parameterType)
		{
			foreach (ICircuit circuit in container.GetCircuits())
			{
				foreach (IBandpass bandpass in circuit.Bandpasses)
				{
					if (parameterType == PMMonitorParameterType.ArrayVolumePantherDanteChannel)
					{
						ArrayVolumeControlHelper.PopulateSVList(_arrayVolumeControlSVs, bandpass);
					}
				}
			}
		}

		private void PopulateAESTrimsSVAcrossArrays()
		{
			var container = ParentModel as CircuitableGriddedNodeCollection;

			if (container == null)
				return;

            PopulateAESTrimsSVs(container);

			foreach (CircuitableGriddedNodeCollection array in container.AliasedArrays)
			{
				PopulateAESTrimsSVs(array);
			}
		}

		/// <summary>
		/// For every bandpass backed by channel data, the AES trims variable is added for its own
		/// channel and for each linked channel.
		/// </summary>
		private void PopulateAESTrimsSVs(IHaveICircuits container)
		{
			foreach (ICircuit circuit in container.GetCircuits())
			{
				foreach (IBandpass bandpass in circuit.Bandpasses)
				{ 
					IChannelData c = bandpass.AssociatedBandpass as IChannelData;
					if (c != null)
					{
						AddAESTrimsStateVariable(c.DeviceKey, c.ChannelNumber);
						if (c.HasLinkedChannels)
						{
							foreach (int ch in c.LinkedChannels)
								AddAESTrimsStateVariable(c.DeviceKey, ch);
						} 
					}					
				}
			}
		}

		private void AddAESTrimsStateVariable(IVenueElementKey deviceKey, int channel)
		{
			// Channels with no AES trims monitor parameter add nothing.
			StateVariable a = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel, PMMonitorParameterType.AESTrims);
			if (a != null)
			{
				_AESTrimsControlSVs.Add(new StateVariableItem(a));
			}
		}

        /// <summary>
        /// Coarse delay fills both the coarse list and the bypass list. Fine delay and attenuation
        /// create the per-circuit list on first use, so circuits sharing an Id across aliased
        /// arrays append to the same list. Other types are ignored.
        /// </summary>
        private void PopulateDelayOrAttenuationSVs(IHaveICircuits container, PMMonitorParameterType parameterType)
        {
            foreach (var circuit in container.GetCircuits())
            {
                foreach (var bandpass in circuit.Bandpasses)
                {
                    if (parameterType == PMMonitorParameterType.CoarseDelay)
                    {
                        DelayControlsHelpers.PopulateSVList(_coarseDelaySVs, bandpass, parameterType);
                        DelayControlsHelpers.PopulateSVList(_coarseDelayBypassSVs, bandpass, PMMonitorParameterType.CoarseDelayBypass);
                    }
                    else if (parameterType == PMMonitorParameterType.FineDelay || parameterType == PMMonitorParameterType.AttenuationLevel)
                    {
                        if (!_fineDelayOrAttenuationSVs.ContainsKey(circuit.Id))
                        {
                            _fineDelayOrAttenuationSVs.Add(circuit.Id, new List<IStateVariableItem>());
                        }

                        DelayControlsHelpers.PopulateSVList(_fineDelayOrAttenuationSVs[circuit.Id], bandpass, parameterType);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the displayed meter map.
        /// </summary>
        public void Handle(PMMeterKindChangeEvent message)
		{
			// Ignored for rack view models and when there is no view model; the meters are updated
			// without rebuilding.
			if (message == null || ViewModel == null || ViewModel is IPMRackViewModel) return;

			UpdateSystemOrComponentMeters();
		}

		/// <summary>
		/// Refreshes the displayed meter map.
		/// </summary>
		public void Handle(PMMeterTypeChangeEvent message)
		{
			// Unlike a kind change, a type change rebuilds every control through Refresh.
			if (message == null || ViewModel == null || ViewModel is IPMRackViewModel) return;

			Refresh();
		}

		public void Handle(PMOpenForControlSyncCompleteEvent message)
		{
			// Each non-null message queues one full refresh for the idle loop.
			IdleMethodManager.IdleMethod idleMethod = null;

			if (message != null)
			{
				if (idleMethod == null)
					idleMethod = () => Refresh();

				IdleMethodManager.Queue(idleMethod);
			}	
		}
	}
}
