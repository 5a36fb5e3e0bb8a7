/*
 * Supplies the drawing data for one occupied cell in a speaker array: a transparent, borderless
 * background, a dash pattern scaled to the cell height, jumper and address-box columns, and path
 * markup for connector and bus lines. Which side the first and second circuits draw on depends on
 * FlipSides. In a mirrored container, the extra bus lanes and the connector offsets come from the
 * container's bus width for this stack and slot. Moving the cell raises change notifications for
 * both circuiting toggles, so their connection points are redrawn. The constructor subscribes to
 * two state machine modes, and Dispose unsubscribes them.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace PMComponents.ViewModels
{
    public class PopulatedSpeakerArrayCellViewModel : SpeakerCellViewModel, ISpeakerCellViewModel, IHandleModeChanged<IModeChangedMessage>, IDisposable
    {
        public PopulatedSpeakerArrayCellViewModel(SpeakerCollectionBaseViewModel viewModel, IDeviceViewModel deviceModel, int column, int row, int stackHeight, IStateMachine stateMachine)
            : base(viewModel, deviceModel, column, row, stackHeight)
        {
            StateMachine = stateMachine;
            StateMachine.Subscribe(this, PMOfflineDesign.DefiningCircuits);
            StateMachine.Subscribe(this, PMOnlineControl.DesignSchemeEdit);
        }

        #region Overridden properties

        /// <summary>
        /// The location of this cell in the array (setting notifies)
        /// </summary>
        public override Point Location
        {
            get { return base.Location; }
            set
            {
                // Notifications are raised only when the location actually changes, so setting the
                // same point triggers no redraw.
                if (base.Location != value)
                {
                    base.Location = value;

                    //
                    // Changed within an array.  Must notify that the
                    // connection points need to be redrawn.
                    //
                    NotifyOfPropertyChange(() => CircuitingButtonToggle1);
                    NotifyOfPropertyChange(() => CircuitingButtonToggle2);
                }
            }
        }

        /// <summary>
        /// The background color of the cell.
        /// </summary>
        public override SolidColorBrush Background
        {
            // A new SolidColorBrush each read; its default colour is fully transparent, so the
            // cell draws no fill.
            get { return new SolidColorBrush( ); }
        }

        /// <summary>
        /// The thickness of the border.
        /// </summary>
        public override System.Windows.Thickness BorderThickness
        {
            get { return new System.Windows.Thickness(0); }
        }
        #endregion

        #region Circuit/Bus Lines

        /// <summary>
        /// Gets the circuit line pattern.
        /// </summary>
        public DoubleCollection DashedCircuitLineStyle
        {
            get
            {
                // Dash and gap are equal. Example: a height of 120 gives 120 * 0.00834 ≈ 1.0 for
                // each.
                double multiplier = Height * CircuitLineMultiplier;
                var pattern = new[] { multiplier, multiplier };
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
                // The top margin puts the jumper at mid-height, and the negative bottom margin
                // pulls it back up. Example: a height of 48 gives (10, 24, 10, -36).
                return new System.Windows.Thickness(10, Height / 2.0, 10, 12 - Height);
            }
        }

        /// <summary>
        /// Gets the appropriate column for the jumper attached to circuit one.
        /// </summary>
        public int CircuitJumper1Column
        {
            get
            {
                // The two jumper columns swap between 0 and 2 with FlipSides, so they are never
                // the same.
                return FlipSides ? 2 : 0;
            }
        }

        /// <summary>
        /// Gets the appropriate column for the jumper attached to circuit two.
        /// </summary>
        public int CircuitJumper2Column
        {
            get
            {
                return FlipSides ? 0 : 2;
            }
        }

        /// <summary>
        /// Gets the circuit feed line geometry.
        /// </summary>
        public override Geometry CircuitConnectorGeometry1
        {
            get
            {
                // The isAlt argument is false in both branches: !FlipSides is false when FlipSides
                // holds, and the && is false when it doesn't. Circuit one therefore always uses
                // the primary bus width.
                return FlipSides ? RightConnectorGeometry(!FlipSides) : LeftConnectorGeometry(ContainerVM.CircuitGridModel.IsStackedOnEnd && FlipSides);
            }
        }

        /// <summary>
        /// Gets the alternate circuit feed line geometry.
        /// </summary>
        public override Geometry CircuitConnectorGeometry2
        {
            get
            {
                // The isAlt argument is true in both branches: it is FlipSides when FlipSides
                // holds, and the || contains !FlipSides otherwise. Circuit two always uses the
                // alternate bus width.
                return FlipSides ? LeftConnectorGeometry(FlipSides) : RightConnectorGeometry(!ContainerVM.CircuitGridModel.IsStackedOnEnd || !FlipSides);
            }
        }

        private Geometry LeftConnectorGeometry(bool isAlt)
        {
            string connectorGeometry;

            if (ContainerVM.IsMirrored)
            {
                int minBusWidth    = ContainerVM.GetBusWidth(Stack, Slot, isAlt);
                // Lane offset: 16 units per lane beyond the first, plus one lane for slots in the
                // upper half. Example: 12 slots, bus width 3, slot 8 (not < 6) gives (3-1+1)*16 =
                // 48, so the line runs from x = 48 to 96.
                int width          = ((minBusWidth - 1 + ((Slot < ContainerVM.GetSlotCount(Stack) / 2) ? 0 : 1)) * 16);
                connectorGeometry = string.Format("M {0} 0 H {1}", width, 96);
            }
            else
                connectorGeometry = string.Format("M 0 0 H {0}", 96);

            return Geometry.Parse(connectorGeometry);
        }

        private Geometry RightConnectorGeometry(bool isAlt)
        {
            string connectorGeometry;

            if (ContainerVM.IsMirrored)
            {               
                int minBusWidth    = ContainerVM.GetBusWidth(Stack, Slot, isAlt);
                int width          = ((minBusWidth - 1 + ((Slot < ContainerVM.GetSlotCount(Stack) / 2) ? 0 : 1)) * 16);
                // Mirrors the left case about the 96-unit cell width. With the same numbers it
                // starts at x = 48 and runs to 0.
                connectorGeometry  = string.Format("M {0} 0 H {1}", 96 - width, 0);
            }
            else
                connectorGeometry = string.Format("M {0} 0 H {1}", 96, 0);

            return Geometry.Parse(connectorGeometry);
        }

        /// <summary>
        /// Gets the circuit bus connector geometry.
        /// </summary>
        public override Geometry CircuitBusGeometry1
        {
            get
            {
                return FlipSides ? RightBusGeometry(!FlipSides) : LeftBusGeometry(ContainerVM.CircuitGridModel.IsStackedOnEnd && FlipSides);
            }
        }

        /// <summary>
        /// Gets the alternate circuit bus connector geometry.
        /// </summary>
        public override Geometry CircuitBusGeometry2
        {
            get
            {
                return FlipSides ? LeftBusGeometry(FlipSides) : RightBusGeometry(!ContainerVM.CircuitGridModel.IsStackedOnEnd || !FlipSides);
            }
        }

        private Geometry LeftBusGeometry(bool isAlt)
        {
            // Each vertical bus line overshoots the cell by 12 units above and below, so lines in
            // stacked cells meet. Extra lanes follow at x = 16, 32, ..., starting from i = 1
            // because x = 0 is already drawn.
            string geometry = string.Format("M 0 {0} V {1} ", -12, Height + 12);

            if (ContainerVM.IsMirrored)
            {
                string tempGeometry = string.Empty;
                int minBusWidth = ContainerVM.GetBusWidth(Stack, Slot, isAlt);
                for (int i = 1; i < minBusWidth; i++)
                    tempGeometry += string.Format("M {0} -12 V {1} ", 16 * i, Height + 12);

                geometry += tempGeometry;
            }

            return Geometry.Parse(geometry);
        }

        private Geometry RightBusGeometry(bool isAlt)
        {
            // Format argument {2} is the x position 96, the right edge. The extra lanes step
            // inward to 80, 64, ... for bus widths above 1.
            string geometry = string.Format("M {2} {0} V {1}", -12, Height + 12, 96);

            if (ContainerVM.IsMirrored)
            {
                string tempGeometry = string.Empty;
                int minBusWidth = ContainerVM.GetBusWidth(Stack, Slot, isAlt);
                for (int i = 1; i < minBusWidth; i++)
                    tempGeometry += string.Format("M {0} -12 V {1} ", 96 - (16 * i), Height + 12);

                geometry += tempGeometry;
            }

            return Geometry.Parse(geometry);
        }

        /// <summary>
        /// Gets the appropriate column for circuit address boxes for GSoE.
        /// </summary>
        public System.Drawing.Point GsoeCircuitColumn
        {
            get
            {
                // The circuit address box and the venue/device intersection columns swap with
                // FlipSides. The address text rotates +90 or -90 to match.
                return FlipSides ? new System.Drawing.Point(0, 2) : new System.Drawing.Point(2, 0);
            }
        }

        /// <summary>
        /// Gets the appropriate columns for the intersection of venue and device for GSoE.
        /// </summary>
        public System.Drawing.Point GsoeVenueDeviceColumns
        {
            get
            {
                return FlipSides ? new System.Drawing.Point(0, 1) : new System.Drawing.Point(1, 0);
            }
        }

        /// <summary>
        /// Gets the appropriate rotation for the address box for GSoE.
        /// </summary>
        public System.Windows.Media.Transform GsoeDeviceAddressRotation
        {
            get
            {
                return FlipSides ? new RotateTransform(90) : new RotateTransform(-90);
            }
        }

        #endregion

        #region StateMachine

        public void Handle(IModeChangedMessage message)
        {
            NotifyOfPropertyChange(() => StateMachine);
        }

        public IStateMachine StateMachine { get; set; }

        public int CustomCircuitPickerHeight
        {
            // Integer division: an odd height rounds down, so 45 gives 22.
            get { return Height / 2; }
        }

        public void Dispose()
        {
            StateMachine.Unsubscribe(this, PMOfflineDesign.DefiningCircuits);
            StateMachine.Unsubscribe(this, PMOnlineControl.DesignSchemeEdit);
        }

        #endregion

        #region Members       

        private const double CircuitLineMultiplier = 0.00834;        

        #endregion
    }
}
