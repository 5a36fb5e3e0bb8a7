/*
 * Supplies the drawing data for one occupied cell in a distributed fill layout: circuit line dash
 * pattern, jumper margin, grid columns, and the path markup for the feed line and bus lines. Each
 * geometry is rebuilt on every read from the container's mirroring flag, bus width per stack and
 * slot, and from this cell's width. Only the first circuit has geometry; both alternate geometries
 * are null. The constructor subscribes the cell to two state machine modes, and Dispose must be
 * called to unsubscribe the same two.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace PMComponents.ViewModels
{
    public sealed class PopulatedDistributedCellViewModel : SpeakerCellViewModel, ISpeakerCellViewModel, IHandleModeChanged<IModeChangedMessage>, IDisposable
    {
        public PopulatedDistributedCellViewModel(SpeakerCollectionBaseViewModel viewModel, IDeviceViewModel deviceModel, int column, int row, int stackHeight, IStateMachine stateMachine)
            : base(viewModel, deviceModel, column, row, stackHeight)
        {
            // Cast from the base container; the null-conditional cast yields null when the
            // container is another collection type, and IsRotated and CircuitLineWidth read
            // through this field.
            _viewModel = viewModel as DistributedFillViewModel;
            StateMachine = stateMachine;
            StateMachine.Subscribe(this, PMOfflineDesign.DefiningCircuits);
            StateMachine.Subscribe(this, PMOnlineControl.DesignSchemeEdit);
        }

        #region Circuit/Bus Lines

        /// <summary>
        /// Gets whether the distributed fill is rotated.
        /// </summary>
        public bool IsRotated
        {
            get { return _viewModel.IsRotated; }
        }

        /// <summary>
        /// Gets the circuit line pattern.
        /// </summary>
        public DoubleCollection DashedCircuitLineStyle
        {
            get
            {
                // Both lengths scale with CircuitLineWidth: a width of 100 gives {0.4, 0.5}.
                var pattern = new[] { (CircuitLineWidth) * CircuitLineMultiplierSpace, (CircuitLineWidth) * CircuitLineMultiplierDash };
                return new DoubleCollection(pattern);
            }
        }

        /// <summary>
        /// Gets the circuit jumper margin, used to position it over the circuit line.
        /// </summary>
        public System.Windows.Thickness CircuitJumperMargin
        {
            get
            {
                // Shifts the jumper right by half the line width, so it sits centred over a line
                // of CircuitLineWidth.
                return new System.Windows.Thickness((CircuitLineWidth) / 2.0, 0, 0, 3);
            }
        }

        /// <summary>
        /// Gets the position that the preceding stack should be in.
        /// </summary>
        public int GridColumnPrev
        {
            get
            {
                // The preceding and later stacks swap grid columns 1 and 2 depending on the side,
                // so these two properties always return different columns.
                return ContainerVM.CircuitGridModel.IsLeftSide ? 2 : 1;
            }
        }

        /// <summary>
        /// Gets the position that the later stack should be in.
        /// </summary>
        public int GridColumnLater
        {
            get
            {
                return ContainerVM.CircuitGridModel.IsLeftSide ? 1 : 2;
            }
        }

        /// <summary>
        /// Gets the circuit feed line geometry.
        /// </summary>
        public override Geometry CircuitConnectorGeometry1
        {
            get
            {
                string geometry;

                // Only a mirrored container with a shared first circuit shortens the feed line to
                // reach its own bus lane; any other case draws a fixed 108-unit vertical line.
                if (ContainerVM.IsMirrored && HasSharedCircuit1)
                {
                    int minBusWidth           = ContainerVM.GetBusWidth(Stack, Slot, false);                   
                    int busWidthPerStackCount = ModifiedBusWidth;
                    // Each bus lane is 16 units, and cells in the upper half of the stack step one
                    // more lane. Example: 10 slots, bus width 2: slot 3 (< 5) gives (2-1+0)*16 =
                    // 16, and slot 7 gives (2-1+1)*16 = 32.
                    int width                 = ((minBusWidth - 1 + ((Slot < ContainerVM.GetSlotCount(Stack) / 2) ? 0 : 1)) * 16);

                    geometry = string.Format("M 0 0 V {0}", busWidthPerStackCount - width + 4);
                }
                else
                    geometry = string.Format("M 0 0 V {0}", 108);

                return Geometry.Parse(geometry);
            }
        }

        /// <summary>
        /// Gets the alternate circuit feed line geometry.
        /// </summary>
        public override Geometry CircuitConnectorGeometry2
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the circuit bus connector geometry.
        /// </summary>
        public override Geometry CircuitBusGeometry1
        {
            get
            {
                return LeftBusGeometry(false);
            }
        }

        /// <summary>
        /// Gets the alternate circuit bus connector geometry.
        /// </summary>
        public override Geometry CircuitBusGeometry2
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Calculations

        /// <summary>
        /// The unmirrored path is a single horizontal line at y = 96, running left past the device
        /// by CircuitLineWidth plus 12. The isAlt flag only selects which bus width the container
        /// reports.
        /// </summary>
        private Geometry LeftBusGeometry(bool isAlt)
        {
            string geometry = string.Format("M 0 {0} H {1}", 96, 0 - CircuitLineWidth - 12);

            if (ContainerVM.IsMirrored)
            {                
                string tempGeometry = string.Empty;
                geometry = string.Empty;

                int busWidthPerStackCount = ModifiedBusWidth;
                // The bus width is read for the previous slot, clamped at slot 0 so the index
                // never goes negative.
                int slot     = Slot == 0 ? 0 : Slot - 1;                
                int minBusWidth = ContainerVM.GetBusWidth(Stack, slot, isAlt);
                               
                // In NP top box mode, a zero bus width still draws one lane.
                if (minBusWidth == 0 && (ContainerVM.CircuitGridModel.TopBoxCircuitMode == BasicCircuitModes.NP))
                    minBusWidth++;

                // One horizontal line per lane, each 16 units above the last. Example: bus width 3
                // with ModifiedBusWidth 96 draws lines at y = 96, 80 and 64.
                for (int i = 0; i < minBusWidth; i++)
                    tempGeometry += string.Format("M 0 {0} H {1} ", busWidthPerStackCount - (16 * i), (0 - CircuitLineWidth) - 12);

                geometry += tempGeometry;
            }

            return Geometry.Parse(geometry);
        }

        /// <summary>
        /// Gets the modified bus width per stack.
        /// </summary>
        private int ModifiedBusWidth
        {
            get
            {
                // Up to 13 devices fit the base 96-unit bus. Each further pair of devices adds a
                // 16-unit lane, plus one lane for any overflow. Example: 14 devices give
                // (1/2+1)*16 = 16, so 112; 17 devices give (4/2+1)*16 = 48, so 144.
                int numberOfDevicesInStack = ContainerVM.GetSlotCount(Stack);

                if (numberOfDevicesInStack <= 13)
                    return 96;
                else
                {
                    int differenceBetweenMaxLines = (numberOfDevicesInStack - 13) / 2;
                    int additionalBusWidth        = (differenceBetweenMaxLines + 1) * 16;

                    return 96 + additionalBusWidth;
                }
            }
        }

        public int CircuitLineWidth
        {
            get
            {
                // Side-by-side layouts use the cell width alone; otherwise the 60-unit gap between
                // devices is added.
                return _viewModel.IsSideBySide ? Width + 0 : Width + SpaceBetweenDevices;
            }
        }

        #endregion

        #region StateMachine

        public IStateMachine StateMachine { get; set; }

        public void Handle(IModeChangedMessage message)
        {
            // Raising a change for StateMachine makes bindings that depend on the current mode
            // re-read it.
            NotifyOfPropertyChange(() => StateMachine);
        }

        public void Dispose()
        {
            StateMachine.Unsubscribe(this, PMOfflineDesign.DefiningCircuits);
            StateMachine.Unsubscribe(this, PMOnlineControl.DesignSchemeEdit);
        }

        #endregion

        #region Members     
        
        private const double CircuitLineMultiplierSpace = 0.004;
        private const double CircuitLineMultiplierDash  = 0.005;
        private const int    CircuitLineLocationFromDevice = 0;
        private const int    SpaceBetweenDevices = 60;

        #endregion           

        #region Fields

        private readonly DistributedFillViewModel _viewModel;
        #endregion
    }
}
