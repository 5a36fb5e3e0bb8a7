using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;
using Utilities.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Markup;
using Point = System.Drawing.Point;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// SpeakerCellViewModel
    /// </summary>
    public class SpeakerCellViewModel : PropertyChangedBase
                                      , IBlockMouseCapture
                                      , IMyParentHandlesSelection
    {
        private const double CircuitLineMargin = 20;
        protected const int BusWidth = 96;
        protected const int WireSeparation = 16;

        readonly Brush _redBrush;
        readonly Brush _greenBrush;

        // hmmmm.  We used to set this ourselves when constructing. 
        // so instances of the spvm knew their container (both speakerstack and speakercells being in the same panel)
        SpeakerCollectionBaseViewModel _parent;
        // we weill normally set the parent ot same as container.  Except when this will be used as the 
        // panel's loader
        ISelectable _parentSelectable;

        /// <summary>
        /// We could store this not as a point,
        /// but as a cell-row member variable.
        /// This would give a little more control,
        /// and make other code that refers to this 
        /// a little simpler
        /// </summary>
        private Point _location = new Point(-1, -1);

        /// <summary>
        /// This might not be accurate
        /// if we add a row, and then have a cell
        /// and something for it to be stacked.
        /// It'll be recalculated then.
        /// </summary>
        int _stackHeight;


        bool _circuitWithPrevious1Checked;
        bool _circuitWithLater1Checked;
        bool _circuitWithPrevious2Checked;
        bool _circuitWithLater2Checked;

        /// <summary>
        /// Just a really basic constructor
        /// </summary>
        public SpeakerCellViewModel(SpeakerCollectionBaseViewModel containerVM, IDeviceViewModel deviceModel, int stack, int slot, int stackHeight)
        {
            // hmmm. if we set this explcitly now, we're kind of spreading api, aren't we?  Wonder if there's something we can do about this.  We could come up with a list of ctor formal parameters and only use that for initialization.
            // and then have some public read-only variables for tests to use.  The setting would have to be deferred till we access these things.

            _parent = containerVM;
            // Selection goes to the container by default; the IMyParentHandlesSelection setter can
            // point it elsewhere.
            _parentSelectable = containerVM;
            ContainerVM = containerVM;
            StackHeight = stackHeight;

            // set brushes and bind borders and cell colors
            Color redTranslucent = Color.FromArgb(128, 255, 000, 000);
            Color greenTranslucent = Color.FromArgb(128, 000, 175, 000);
            this._redBrush = new SolidColorBrush(redTranslucent);
            this._greenBrush = new SolidColorBrush(greenTranslucent);
            
            // Location must be set before Model, because derived cells and bindings rely on Stack
            // and Slot.
            Location = new Point(stack, slot);

            NotifyOfPropertyChange(() => Location);
            NotifyOfPropertyChange(() => Background);
            Model = deviceModel;
        
        }


        /// <summary>
        /// Container Collection VM
        /// </summary>
        public SpeakerCollectionBaseViewModel ContainerVM { get; set; }

        private CircuitableGriddedNodeCollection _parentModel
        {
            get { return ContainerVM.Model as CircuitableGriddedNodeCollection; }
        }

        /// <summary>
        /// The loudspeaker that we represent
        /// </summary>
        public IDeviceViewModel Model { get; set; }

        /// <summary>
        /// Height
        /// </summary>
        public int Height
        {
            get
            {
                return Model != null
                        ? Model.ImageHeight
                        : 200;
            }
        }

        /// <summary>
        /// Width
        /// </summary>
        public int Width
        {
            get
            {
                return Model != null
                        ? Model.ImageWidth
                        : 600;
            }
        }

        public int Stack
        {
            get { return Location.X; }
        }

        public int Slot
        {
            get { return Location.Y; }
        }

        public virtual NodeAddressWrapper NodeAddress
        {
            get
            {
                if (Model == null || Model is IPassiveDeviceViewModel)
                    return null;

                return new NodeAddressWrapper(Model);
            }
        }

        /// <summary>
        /// Location Property
        /// Including notification updates.
        /// Dragging a DesignVenue cell should
        /// move it in its source ViewModel,
        /// and then this should get updated.
        /// </summary>
        public virtual Point Location
        {
            get { return _location; }

            set
            {
                if (_location != value)
                {
                    _location = value;
                    NotifyOfPropertyChange(() => Location);
                    NotifyOfPropertyChange(() => Background);
                }
            }
        }


        /// <summary>
        /// StackHeight Property
        /// Including notification updates.
        /// This should be set by something
        /// calculating it, and setting
        /// it for every single cell.
        /// </summary>
        public int StackHeight
        {
            get { return _stackHeight; }

            set
            {
                if (_stackHeight != value)
                {
                    _stackHeight = value;

                    // Are 0 or negative heights useful eventually
                    // if we have saftey line and everything, and
                    // we don't create a speaker cellviewmodel for a selected cell?
                    if (_stackHeight < 0)
                        _stackHeight = 0;

                    NotifyOfPropertyChange(() => Background);
                }
            }
        }

        /// <summary>
        /// This is is mostly here for saftey lines,
        /// Design cells, and selection tints.
        /// </summary>
        public virtual SolidColorBrush Background
        {
            get
            {
                return new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }
        }


        /// <summary>
        /// The mainborder on the outside.
        /// This is for selection... and borders
        /// </summary>
        public virtual Thickness BorderThickness
        {
            get
            {
                return new Thickness(6, 3, 6, 3);
            }
        }

        //circuiting

        #region Custom Circuit Properties

        /// <summary>
        /// Custom circuiting while in circuiting or muting mode
        /// </summary>
        public bool IsCustomCircuitMode
        {
            get
            {
                                
                 // Custom circuiting only counts while the offline state machine is in circuiting
                 // or muting; the top-box mode alone is not enough.
                 return (ContainerVM.TopBoxCircuitMode == BasicCircuitModes.Custom
                              && (_parent.StateMachine.IsInMode(PMOfflineDesign.Circuiting)
                                  || _parent.StateMachine.IsInMode(PMOfflineDesign.Muting)));

            }
        }

        public bool IsDF
        {
            get { return ContainerVM is DistributedFillViewModel; }
        }

        public Point GridLocation
        {
            get
            {
                Point gridLocation = new Point(0, Slot);

                if (ContainerVM.CircuitGridModel.AssociatedRackOrientation == HouseOrientation.TopJoined)
                    gridLocation.Y = ContainerVM.GetSlotCount(Stack) - Slot - 1; 

                return gridLocation;
            }
        }


        /// <summary>
        /// Determines if the 1 circuit connect jumper is enabled
        /// </summary>
        public bool CircuitJumperEnabled1
        {
            get { return CircuitConnectorEnabled(); }
        }

        /// <summary>
        /// Determines if the 2 circuit connect jumper is enabled
        /// </summary>
        public bool CircuitJumperEnabled2
        {
            get { return CircuitConnectorEnabled(); }
        }

        /// <summary>
        /// Determines if the circuit connectors are enabled
        /// </summary>
        /// <returns></returns>
        private bool CircuitConnectorEnabled()
        {
            var muteMediator = MuteMediator.Instance;

            // Jumpers can also be enabled in plain muting use, but only when mute protection and
            // solo selection are both off.
            return IsCustomCircuitMode ||
                   (muteMediator.IsUsedForMuting && !muteMediator.IsMuteProtectionEnabled && !muteMediator.IsSoloSelection);
        }

        /// <summary>
        /// The connector color
        /// </summary>
        public Color CircuitConnectorColor1
        {
            get
            {
                return GetCircuitConnectorColor(false);
            }
        }

        /// <summary>
        /// The connector color
        /// </summary>
        public Color CircuitConnectorColor2
        {
            get
            {
                return GetCircuitConnectorColor(true);
            }
        }

        /// <summary>
        /// Get the circuit connector color
        /// </summary>
        /// <param name="isAltSide"> </param>
        /// <returns></returns>
        private Color GetCircuitConnectorColor(bool isAltSide)
        {
            // In Muting mode the bus colors will be inferred from the stack colors if the stack is individually circuited.
            bool allowInferredBusColor = (!_parent.StateMachine.IsInMode(PMOnlineControl.Play) || _parent.StateMachine.IsInMode(PMOnlineControl.EditEQ) || _parent.StateMachine.IsInMode(PMOnlineControl.PlayDelay) || _parent.StateMachine.IsInMode(PMPreShowWorkflow.Calibration)); // Muting Mode
            // Mute colouring applies only in muting entry with mute protection off and no solo
            // selection, and only when the play mode allows the colour to be inferred.
            if (_parent.StateMachine.IsInMode(PMModeFunctions.MutingEntry))
            {
                bool muteMode = !MuteMediator.Instance.IsMuteProtectionEnabled && !MuteMediator.Instance.IsSoloSelection;

                if (allowInferredBusColor && muteMode)
                {
                    if (ContainerVM.IsMirrored)
                    {
                        return MirroredStackMuteColor;
                    }

                    ICircuit circuit = ContainerVM.GetCircuitAtPosition(Stack, Slot);
                    // A circuit without an associated bandpass has no mute state, so it is drawn
                    // in the neutral grey.
                    if (!circuit.HasAssociatedBandpass)
                    {
                        return Color.FromArgb(204, 70, 71, 71);
                    }

                    MuteStates muteState = ContainerVM.GetCircuitMuteState(circuit);
                    return MuteState.ToColor(muteState);
                }
            }

            // The illegal-configuration red is only reached when mute colouring did not already
            // return a colour.
            if (isAltSide ? HasIllegalCircuitingConfiguration2
                          : HasIllegalCircuitingConfiguration1)
            {
                return Color.FromRgb(248, 98, 98);
            }

            return Color.FromArgb(204, 70, 71, 71);
        }

        /// <summary>
        /// the bus color
        /// </summary>
        public Color CircuitBusColor1
        {
            get
            {
                return GetCircuitBusColor(false);
            }
        }

        /// <summary>
        /// the bus color
        /// </summary>
        public Color CircuitBusColor2
        {
            get
            {
                return GetCircuitBusColor(true);
            }
        }

        /// <summary>
        /// Calculate Circit Bus apporriate color
        /// </summary>
        /// <param name="isAltSide"> </param>
        /// <returns></returns>
        private Color GetCircuitBusColor(bool isAltSide)
        {
            Color circuitConnectorColor = (isAltSide) ? CircuitConnectorColor2 : CircuitConnectorColor1;

            // A hidden bus always returns the neutral grey, before any mute-state colouring is
            // applied.
            if ((isAltSide) ? CircuitBusVisibility2 == Visibility.Collapsed
                            : CircuitBusVisibility1 == Visibility.Collapsed)
            {
                return Color.FromArgb(204, 70, 71, 71);
            }

            // Mute colours only apply in muting entry with protection and solo selection both off;
            // otherwise the bus simply matches its connector.
            if (!_parent.StateMachine.IsInMode(PMModeFunctions.MutingEntry) || MuteMediator.Instance.IsMuteProtectionEnabled || MuteMediator.Instance.IsSoloSelection)
            {
                return circuitConnectorColor;
            }

            if (ContainerVM.IsMirrored)
            {
                return MirroredStackMuteColor;
            }

            if (CircuitConnectorVisibility(isAltSide))
            {
                return circuitConnectorColor;
            }

            // move upwards, look for connector visible need sto be inferred from one above it
            for (int aboveSlot = Slot - 1; aboveSlot >= 0; aboveSlot--)
            {
                // Copies the loop variable so the lambda captures a fixed value rather than the
                // changing counter.
                int row = aboveSlot; //prevent access modified.
                // SingleOrDefault throws if two cells in the stack share one slot, so slots must
                // stay unique per stack.
                SpeakerCellViewModel cell = ContainerVM.Stacks[Stack].Items.SingleOrDefault(c => c.Slot == row);
                if (cell != null && cell.CircuitConnectorVisibility(isAltSide))
                {
                    return isAltSide
                               ? cell.CircuitConnectorColor2
                               : cell.CircuitConnectorColor1;
                }
            }

            return circuitConnectorColor;
        }

        private Color MirroredStackMuteColor
        {
            get
            {
                // Looks at every bandpass in the whole stack, not just this circuit, so a mirrored
                // stack gets a single colour.
                List<ICircuit> circuitsInStack = ContainerVM.CircuitGridModel.Circuits[Stack].ToList();
                List<IBandpass> bandpassesInStack = circuitsInStack.SelectMany(c => c.Bandpasses).ToList();

                // An empty list satisfies All, so a stack with no bandpasses reports the muted
                // colour.
                if (bandpassesInStack.All(bp => bp.IsMuted))
                {
                    return MuteState.MutedColor;
                }

                if (bandpassesInStack.All(bp => !bp.IsMuted))
                {
                    return MuteState.UnmutedColor;
                }

                // mirrored individually circuited stack 
                return MuteState.MixedColor;
            }
        }


        /// <summary>
        /// Circuit Connector Visibility
        /// </summary>
        public Visibility CircuitConnectorVisibility1
        {
            get
            {
                return (CircuitConnectorVisibility(false)) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Circuit Connector Visibility
        /// </summary>
        public Visibility CircuitConnectorVisibility2
        {
            get
            {
                return (CircuitConnectorVisibility(true)) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Circuit shared determine 
        /// </summary>
        /// <param name="isAltSide"></param>
        /// <returns></returns>
        private bool CircuitConnectorVisibility(bool isAltSide)
        {
            //Individually circuited stacks that aren't in Custom mode.
            if (IsIndividualCircuitsOrWrongModes(isAltSide))
            {
                return false;
            }

            bool isCustomCircuitMode = IsCustomCircuitMode;
            if (isCustomCircuitMode)
            {
                IPMDeviceBaseViewModel cellDevice = Model as IPMDeviceBaseViewModel;

                if (!ContainerVM.IsMirrored && cellDevice != null)
                {
                    if (!cellDevice.IsRearFiring)
                    {
                        return !isAltSide;
                    }

                    return isAltSide;
                }

                return CustomMirroredConnectorVisibility(isAltSide);
            }

            // Never for non rear firing speakers
            if (!ContainerVM.IsMirrored)
            {
                // A non-mirrored cell shows a connector only when its circuit holds more than one
                // speaker in this column.
                return ((ContainerVM.CircuitGridModel.NumSpeakersOnSameCircuitInColumn(Stack, Slot) > 1)); // Never.  if only one per stack.				
            }

            // Speakers are mirrored.
                            
            int slotCount = ContainerVM.GetSlotCount(Stack); 
            // Mirrored stacks of 13 slots or fewer use only the main-side rule, with no left/right
            // split.
            if (slotCount <= 13)
            {
                return ((ContainerVM.CircuitGridModel.NumSpeakersOnSameCircuitInColumn(Stack, Slot) > 1));
            }

            int center;
            int shift;
            ContainerVM.GetLeftRightCenters(ContainerVM.CircuitGridModel.GetRowCount(Stack), out center, out shift);

            // In a mirrored stack of 14 or more slots, the main side takes the middle band from
            // shift to center and the alt side takes the slots outside it, so each slot draws a
            // connector on only one side.
            if (Slot <= center && Slot >= shift && isAltSide == false
            ||  (Slot < shift || Slot > center) && isAltSide == true)
            {
                return ((ContainerVM.CircuitGridModel.NumSpeakersOnSameCircuitInColumn(Stack, Slot) > 1));
            }
             
            return false;
        }

        /// <summary>
        /// Return if we should show a mirrored circuit connector or not
        /// for a rear firing box
        /// </summary>
        /// <param name="isAltSide"></param>
        /// <returns></returns>
        private bool CustomMirroredConnectorVisibility(bool isAltSide)
        {
            // if odd number of boxes, and we're the middle cell, we only want to hide half.
            int slotCount = ContainerVM.GetSlotCount(Stack);
            // In an odd-sized stack the middle cell returns false here. Example: 7 slots gives
            // middle slot 7 / 2 = 3 with integer division.
            if (slotCount % 2 != 0 && Slot == slotCount / 2)
            {
                return false;
            }

            // if less than 14, need a bus (show it).
            if (slotCount <= 13)
            {
                return !isAltSide;
            }

            int center;
            int shift;
            ContainerVM.GetLeftRightCenters(ContainerVM.CircuitGridModel.GetRowCount(Stack), out center, out shift);

            // Same band split as in CircuitConnectorVisibility: the main side covers shift..center
            // and the alt side covers the rest.
            if (Slot <= center && Slot >= shift && !isAltSide
                || (Slot < shift || Slot > center) && isAltSide)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Circuit BUs Visibility
        /// </summary>
        public Visibility CircuitBusVisibility1
        {
            get
            {
                return (CircuitBusVisibility(false)) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Circuit BUs Visibility
        /// alt Side
        /// </summary>
        public Visibility CircuitBusVisibility2
        {
            get
            {
                return (CircuitBusVisibility(true)) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Circuit Bus determine visibility
        /// </summary>
        /// <param name="isAltSide"></param>
        /// <returns></returns>
        public bool CircuitBusVisibility(bool isAltSide)
        {

            // Outside a distributed fill, the last slot never draws a bus because there is no
            // later cell to connect to.
            if (!IsDF && Slot == ContainerVM.GetSlotCount(Stack) - 1) // if we're the last location, do nothing (don't circuit with anything past the end.).
                return false;

            if (IsCustomCircuitMode)
            {
                if (!ContainerVM.IsMirrored)
                {
                    if (ContainerVM.CustomCircuitBusNeeded(Stack, Slot, isAltSide))
                        return true;
                }
                else // Mirrored Bus;
                {
                    if (isAltSide) // Alt side is not used.
                        return true;

                    if (IsDF)
                    {
                        //No buses for a mirrored speaker on a DF.
                        return !(Slot == 0); // Slot zero is forced to be the bottom but it needs two connectors.
                    }

                    int center;
                    int bottom;
                    ContainerVM.GetLeftRightCenters(
                        ContainerVM.CircuitGridModel.GetRowCount(Stack), out center, out bottom);

                    // Mirrored custom bus is drawn only from bottom up to, but not including,
                    // center; the center cell ends the bus.
                    if (Slot < center && Slot >= bottom)
                    {
                        return true; // we know it's mirrored.
                    }
                }

            }

            // we need to watch for the end case on both DF and non DF.
            bool isDFEndCase = IsDF && ContainerVM.AssociatedRackOrientation != HouseOrientation.TopJoined;
            if ((!isDFEndCase && Slot == ContainerVM.GetSlotCount(Stack) - 1) ||
               (isDFEndCase && Slot == 0))  // never circuit bus if we're the last one.
                return false;


            // determine if we even need a bus or not.
            if (ContainerVM.CircuitBusNeeded(Stack, Slot, isAltSide))
                return true;

            return false;
        }

        /// <summary>
        /// Handles special cases:
        /// -Individually circuited grid.  For every speaker
        /// -Not in a Circuiting/Muting Mode
        /// -No models have same orientation
        /// </summary>
        private bool IsIndividualCircuitsOrWrongModes(bool isRearFiring)
        {
            // Individually circuited stacks.
            if (ContainerVM.IsStackCircuitedIndividually(Stack) && !IsCustomCircuitMode)
                return true;

            // Wrong modes
            if (_parent.StateMachine.IsInMode(PMOfflineDesign.TRAPS) ||
                _parent.StateMachine.IsInMode(PMOnlineControl.PlayDelay))
            {
                return true;
            }

            // no models of that orientation are in the array
            if (!ContainerVM.IsMirrored && ContainerVM.CircuitGridModel.NumSameSpeakerModelAndOrientation(Stack, Slot, isRearFiring) == 0)
                return true;

            if (ContainerVM.IsMirrored && ContainerVM.CircuitGridModel.NumSameSpeakerModel(Stack, Slot) == 0)
                return true;

            return false;
        }

        protected bool FlipSides
        {
            get
            {
                // Sides swap only for a stack stood on end on the right-hand side.
                return ContainerVM.CircuitGridModel.IsStackedOnEnd && !ContainerVM.CircuitGridModel.IsLeftSide;
            }
        }

        /// <summary>
        /// Circuit Visibility
        /// </summary>
        public Visibility CircuitVisibility1
        {
            get
            {
                return CircuitVisibility(false);
            }
        }

        /// <summary>
        /// Circuit Visibility
        /// alt Side
        /// </summary>
        public Visibility CircuitVisibility2
        {
            get
            {
                return CircuitVisibility(true);
            }
        }

        /// <summary>
        /// Determine visibility
        /// </summary>
        /// <param name="isAltSide"></param>
        /// <returns></returns>
        private Visibility CircuitVisibility(bool isAltSide)
        {

            // Don't show circuiting grid in offline or online modes.
            if (_parent.StateMachine.IsInMode(PMOfflineDesign.TRAPS) ||
                _parent.StateMachine.IsInMode(PMOnlineControl.PlayDelay))
            {
                return Visibility.Collapsed;
            }


            // Maybe connectors?
            if (!isAltSide)
            {
                // The main side is hidden unless custom circuiting is active or the stack already
                // has shared circuits.
                if (!(ContainerVM.TopBoxCircuitMode == BasicCircuitModes.Custom &&    // work-around for missing sharedcircuits (textgrids)
                     (_parent.StateMachine.IsInMode(PMOfflineDesign.Circuiting) || _parent.StateMachine.IsInMode(PMOfflineDesign.Muting)))
                    && !ContainerVM.HasSharedCircuits(Stack, false))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }

            // Check if this is a mirrored stack
            if (ContainerVM.IsMirrored)
            {
                // Mirrored stacks of 13 slots or fewer never show the alt side, because all their
                // lines run on the main side.
                if (ContainerVM.GetSlotCount(Stack) <= 13
                    || ((_parentModel.TopBoxCircuitMode != BasicCircuitModes.Custom) && !ContainerVM.HasSharedCircuits(Stack, true)))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }

            // May have buses at bottom end of REAR FIRING stack.

            if (_parentModel.TopBoxCircuitMode == BasicCircuitModes.Custom)
            {
                // Non-mirrored alt-side lines only appear in custom mode, and only for shared rear
                // circuits or gangable rear-firing boxes.
                if (ContainerVM.HasSharedCircuits(Stack, true) || _parentModel.HasGangableRearFiringBoxesInColumn(Stack))
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Boolean that determines if GSOEColumn0 should be visible
        /// </summary>
        public bool IsGsoeColumn0Visible
        {
            get 
            { 
                return (CircuitVisibility1 == Visibility.Visible && !FlipSides) || (CircuitVisibility2 == Visibility.Visible && FlipSides);
            }
        }

        /// <summary>
        /// Boolean that determines if GSOEColumn2 should be visible
        /// </summary>
        public bool IsGsoeColumn2Visible
        {
            get
            {
                return (CircuitVisibility2 == Visibility.Visible && !FlipSides) || (CircuitVisibility1 == Visibility.Visible && FlipSides);
            }
        }

        /// <summary>
        /// Circuiting Button Toggle
        /// </summary>
        public bool CircuitingButtonToggle1
        {
            get
            {
                return ContainerVM.CircuitBusNeeded(Stack, Slot, false);
            }

            set
            {

                // if we're in muting mode, let's toggle the muting state.
                CircuitButtonToggleMuting(false);
            }
        }

        /// <summary>
        /// Circuiting Button Toggle
        /// </summary>
        public bool CircuitingButtonToggle2
        {
            get
            {
                return ContainerVM.CircuitBusNeeded(Stack, Slot, true);
            }

            set
            {
                // if we're in muting mode, let's toggle the muting state.
                CircuitButtonToggleMuting(true);
            }
        }

        /// <summary>
        /// Circuiting button state eval for prev.
        /// cell circuited with the previous cell?
        /// </summary>
        public bool CircuitWithPrevious1Checked
        {
            get
            {
                return _circuitWithPrevious1Checked;
            }

            set
            {
                // In muting entry a click toggles mute instead of relinking, and the checked flag
                // is left unchanged.
                if (CircuitButtonToggleMuting(false))
                {
                    return;
                }
                _circuitWithPrevious1Checked = value;

                CircuitWithPrevious(false);
            }
        }

        /// <summary>
        /// Circuiting button state eval for later.
        /// cell circuited with the later cell?
        /// </summary>
        public bool CircuitWithLater1Checked
        {
            get
            {
                return _circuitWithLater1Checked;
            }

            set
            {
                if (CircuitButtonToggleMuting(false)) return;  // This is a check per set.
                _circuitWithLater1Checked = value;

                CircuitWithLater(false);
            }
        }

        /// <summary>
        /// Circuiting button state eval for prev.
        /// cell circuited with the previous cell?
        /// </summary>
        public bool CircuitWithPrevious2Checked
        {
            get
            {
                return _circuitWithPrevious2Checked;
            }

            set
            {
                if (CircuitButtonToggleMuting(true)) return;
                _circuitWithPrevious2Checked = value;

                CircuitWithPrevious(true);
            }
        }

        /// <summary>
        /// Circuiting button state eval for later.
        /// cell circuited with the later cell?
        /// </summary>
        public bool CircuitWithLater2Checked
        {
            get
            {
                return _circuitWithLater2Checked;
            }

            set
            {
                if (CircuitButtonToggleMuting(true)) return;
                _circuitWithLater2Checked = value;

                CircuitWithLater(true);
            }
        }


        /// <summary>
        /// Whether this cell shares a circuit on the main side
        /// </summary>
        public bool HasSharedCircuit1
        {
            get
            {
                return ContainerVM.HasSharedCircuit(Stack, Slot, false);
            }
        }

        /// <summary>
        /// Whether this cell shares a circuit on the alt side
        /// </summary>
        public bool HasSharedCircuit2
        {
            get
            {
                return ContainerVM.HasSharedCircuit(Stack, Slot, true);
            }
        }

        /// <summary>
        /// Redundancy
        /// </summary>
        /// <param name="isRightSide"></param>
        /// <returns></returns>
        protected bool CircuitButtonToggleMuting(bool isRightSide)
        {
            // Returns false to let the setter carry on with circuiting. It only toggles mute in
            // muting entry, outside the offline circuiting and muting modes, and with mute
            // protection off.
            if (_parent.StateMachine.IsInMode(PMOfflineDesign.Circuiting)
                || _parent.StateMachine.IsInMode(PMOfflineDesign.Muting)
                || !_parent.StateMachine.IsInMode(PMModeFunctions.MutingEntry)
                || MuteMediator.Instance.IsMuteProtectionEnabled)  // Not in muting mode
            {
                return false; // Continue with original code
            }

            Visibility connectorVisibility = isRightSide ? CircuitConnectorVisibility2 : CircuitConnectorVisibility1;
            // A visible connector means this cell owns the circuit; otherwise the click was on a
            // bus and the circuit belongs to the connector cell above.
            ICircuit circuit = connectorVisibility == Visibility.Visible
                ? ContainerVM.GetCircuitAtPosition(Stack, Slot)
                : GetBusCircuit(Stack, Slot, isRightSide);

            // Toggling may receive null from GetBusCircuit; ToggleCircuitMuteStates ignores it,
            // but this method still returns true so the link setters skip relinking.
            ToggleCircuitMuteStates(circuit);
            ContainerVM.UpdateCircuitColors();

            return true;
        }

        /// <summary>
        /// Toggles the circuit connection with the previous cell
        /// </summary>
        /// <param name="isAltSide"></param>
        private void CircuitWithPrevious(bool isAltSide)
        {
            bool prevEnabled = ContainerVM.HasPreviousCellConnection(Stack, Slot, isAltSide);
            // The true argument selects the previous neighbour and the last argument flips the
            // current link. CircuitWithLater passes false to this same method to select the later
            // neighbour.
            ContainerVM.CircuitThisCellWithPrevious(Stack, Slot, isAltSide, true, !prevEnabled);
        }

        /// <summary>
        /// Toggles the circuit connection with the later cell
        /// </summary>
        /// <param name="isAltSide"></param>
        private void CircuitWithLater(bool isAltSide)
        {
            bool laterEnabled = ContainerVM.HasLaterCellConnection(Stack, Slot, isAltSide);
            ContainerVM.CircuitThisCellWithPrevious(Stack, Slot, isAltSide, false, !laterEnabled);
        }

        /// <summary>
        /// Picker visibility, previous, main side
        /// </summary>
        public Visibility CircuitPickerVisPrev1
        {
            get
            {
                return CircuitPickerVisibility(true, false);
            }
        }

        /// <summary>
        /// Picker visibility, previous, alt side
        /// </summary>
        public Visibility CircuitPickerVisPrev2
        {
            get
            {
                return CircuitPickerVisibility(true, true);
            }
        }

        /// <summary>
        /// Picker visibility, later, main side
        /// </summary>
        public Visibility CircuitPickerVisLater1
        {
            get
            {
                return CircuitPickerVisibility(false, false);
            }
        }

        /// <summary>
        /// Picker visibility, later, alt side
        /// </summary>
        public Visibility CircuitPickerVisLater2
        {
            get
            {
                return CircuitPickerVisibility(false, true);
            }
        }

        /// <summary>
        /// Determines the circuit picker visibility
        /// </summary>
        /// <param name="isPrev"></param>
        /// <param name="isAltSide"></param>
        /// <returns></returns>
        public Visibility CircuitPickerVisibility(bool isPrev, bool isAltSide)
        {

            // Pickers only exist in custom circuit mode, and slot 0 has no previous neighbour.
            if ((IsCustomCircuitMode == false) ||
                (Slot == 0 && isPrev == true))
                return Visibility.Collapsed;

            // if we don't have a connector
            if (CircuitConnectorVisibility(isAltSide) == false)
            {
                return Visibility.Collapsed;
            }

            if (ContainerVM.IsMirrored)
            {
                // In a mirrored stack the lower half only links to the later cell and the upper
                // half only to the previous one. Example: 8 slots splits at 8 / 2 = 4.
                if (Slot < ContainerVM.GetSlotCount(Stack) / 2)
                {
                    if (isPrev == false) // Next connector is a bus
                        return Visibility.Visible;
                    else
                        return Visibility.Collapsed;
                }
                else
                {
                    if (isPrev == false)
                        return Visibility.Collapsed;
                    return Visibility.Visible;
                }
            }
            else
            {
                bool hasAConnector = (isAltSide) ? CircuitVisibility2 == Visibility.Visible
                                                 : CircuitVisibility1 == Visibility.Visible;

                // A previous picker checks the bus that starts at the slot above, because a bus is
                // recorded on its upper cell.
                int row = (isPrev && Slot != 0 ) ? Slot - 1 : Slot;

                // A distributed fill on the right side reads the bus from the next slot down
                // instead, and the last slot has no later picker.
                if (IsDF && !ContainerVM.CircuitGridModel.IsLeftSide)
                {
                    int last = ContainerVM.GetSlotCount(Stack) - 1;
                    row = Slot == last ? Slot : Slot + 1;
                    if (isPrev == false && Slot == last)
                        return Visibility.Collapsed;
                }

                bool hasABus = ContainerVM.CustomCircuitBusNeeded(Stack, row, isAltSide);

                return (hasAConnector && hasABus) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Image source of picker
        /// </summary>
        public string CircuitPickerImageSourcePrev1
        {
            get
            {
                return CircuitPickerImageSource(true, false);
            }
        }

        /// <summary>
        /// Image source of picker
        /// </summary>
        public string CircuitPickerImageSourceLater1
        {
            get
            {
                return CircuitPickerImageSource(false, false);
            }
        }

        /// <summary>
        /// Image source of picker
        /// </summary>
        public string CircuitPickerImageSourcePrev2
        {
            get
            {
                return CircuitPickerImageSource(true, true);
            }
        }

        /// <summary>
        /// Image source of picker
        /// </summary>
        public string CircuitPickerImageSourceLater2
        {
            get
            {
                return CircuitPickerImageSource(false, true);
            }
        }


        /// <summary>
        /// Expect this to change, but this should be good for now.
        /// </summary>
        /// <param name="isPrev"></param>
        /// <param name="isAltSide"></param>
        /// <returns></returns>
        public string CircuitPickerImageSource(bool isPrev, bool isAltSide)
        {
            // On a right-hand stack stood on end the sides swap, so the alt images go on the main
            // side.
            bool isFlipped = (isAltSide && !FlipSides) || (!isAltSide && FlipSides);

            if (isPrev)
            {
                if (isFlipped)
                {
                    return (!IsCircuitedWithPrevious) ? "Resources/Misc/ConnectAlt.png" : "Resources/Misc/DisconnectAlt.png";
                }
                return (!IsCircuitedWithPrevious) ? "Resources/Misc/Connect.png" : "Resources/Misc/Disconnect.png";
            }

            if (isFlipped)
            {
                return (!IsCircuitedWithLater) ? "Resources/Misc/ConnectAlt.png" : "Resources/Misc/DisconnectAlt.png";
            }
            return (!IsCircuitedWithLater) ? "Resources/Misc/Connect.png" : "Resources/Misc/Disconnect.png";
        }

        /// <summary>
        /// The circuit button background
        /// </summary>
        public Brush CircuitButtonBackgroundPrev1
        {
            get
            {
                return CircuitButtonBackground(true, false);
            }
        }

        /// <summary>
        /// The circuit button background
        /// </summary>
        public Brush CircuitButtonBackgroundLater1
        {
            get
            {
                return CircuitButtonBackground(false, false);
            }
        }
        /// <summary>
        /// The circuit button background
        /// </summary>
        public Brush CircuitButtonBackgroundPrev2
        {
            get
            {
                return CircuitButtonBackground(true, true);
            }
        }

        /// <summary>
        /// The circuit button background
        /// </summary>
        public Brush CircuitButtonBackgroundLater2
        {
            get
            {
                return CircuitButtonBackground(false, true);
            }
        }
        /// <summary>
        /// Circuit button background conditional
        /// </summary>
        /// <param name="isPrev"></param>
        /// <param name="isAltSide"></param>
        /// <returns></returns>
        public Brush CircuitButtonBackground(bool isPrev, bool isAltSide)
        {
            // Green offers to connect and red offers to disconnect. isAltSide does not affect the
            // colour.
            return(isPrev) ? (!IsCircuitedWithPrevious) ? this._greenBrush : this._redBrush
                           : (!IsCircuitedWithLater) ? this._greenBrush : this._redBrush;
        }


        /// <summary>
        /// Redundant method
        /// </summary>
        /// <param name="connectorVisibility"></param>
        /// <param name="hasSharedCircuits"></param>
        /// <param name="isAltSide"></param>
        protected void CircuitedWithAnotherToggle(Visibility connectorVisibility, bool hasSharedCircuits, bool isAltSide)
        {
            bool currentlyHasBus = ContainerVM.CircuitBusNeeded(Stack, Slot, isAltSide);

            if (!ContainerVM.IsMirrored)
            {
                if (connectorVisibility == Visibility.Visible) // if there is a connector, just touch it.
                {
                    ContainerVM.CircuitThisCell(Stack, Slot, isAltSide, !currentlyHasBus);
                }
                else // if there's not a connector, find the one that should have it, and touch it.
                {
                    SpeakerCellViewModel cell = null;
                    // The search starts at the slot above and moves down the stack.
                    int slotAbove = Slot - 1;

                    // cell stays the last one visited even when no connector was found, so the
                    // toggle can land on the final slot of the stack.
                    for (; slotAbove < ContainerVM.GetSlotCount(Stack); slotAbove++)
                    {
                        cell = ContainerVM.Stacks[Stack].Items[slotAbove];
                        if (cell != null)
                        {
                            if (cell.CircuitConnectorVisibility(isAltSide))
                            {
                                //we have reached the cell that we want to toggle
                                break;
                            }
                        }
                    }

                    if (cell != null)
                    {
                        ContainerVM.CircuitThisCell(Stack, slotAbove, isAltSide, !currentlyHasBus);
                    }
                }
            }
            else
            {
                ContainerVM.CircuitThisCell(Stack, Slot, isAltSide, !hasSharedCircuits);
            }
        }

        /// <summary>
        /// Get's the bus circuit that we clicked
        /// </summary>
        /// <param name="stack"></param>
        /// <param name="slot"></param>
        /// <param name="isRightSide"></param>
        /// <returns></returns>
        private ICircuit GetBusCircuit(int stack, int slot, bool isRightSide)
        {

            // Walks upward from the slot just above to find the cell that owns the bus's connector
            // on the same side.
            for (int row = slot - 1; row >= 0; row--)
            {
                int row1 = row;  // access modified.
                SpeakerCellViewModel cell = ContainerVM.Stacks[stack].Items.SingleOrDefault(c => c.Slot == row1);
                if (cell != null &&
                    ((isRightSide) ? cell.CircuitConnectorVisibility2 == Visibility.Visible
                                   : cell.CircuitConnectorVisibility1 == Visibility.Visible))
                {
                    // Indexes the circuit grid by the same row it searched for the cell, so cell
                    // slots and grid rows must match.
                    return ContainerVM.CircuitGridModel.Circuits[stack][row];
                }
            }

            // Shouldn't happen  //
            return null;
        }


        /// <summary>
        /// The connector Geometry
        /// </summary>
        public virtual Geometry CircuitConnectorGeometry1
        {
            get { return null; }
        }

        /// <summary>
        /// The connector Geometry
        /// </summary>
        public virtual Geometry CircuitConnectorGeometry2
        {
            get { return null; }
        }


        /// <summary>
        /// The Bus Geometry
        /// </summary>
        public virtual Geometry CircuitBusGeometry1
        {
            get { return null; }
        }

        /// <summary>
        /// The Bus Geometry
        /// </summary>
        public virtual Geometry CircuitBusGeometry2
        {
            get { return null; }
        }

        private void ToggleCircuitMuteStates(ICircuit circuit)
        {
			if (circuit == null)
				return;

            MuteStates muteState = ContainerVM.GetCircuitMuteState(circuit);
	        // Unmuted and mixed both mute everything; only a fully muted circuit is unmuted. A
	        // repeated click therefore ends up fully muted or fully unmuted.
	        switch (muteState)
	        {
				case MuteStates.UnMuted:
		        case MuteStates.Mixed:
		            MuteAllCircuitBandpasses(circuit, true);
			        break;

				case MuteStates.Muted:
		            MuteAllCircuitBandpasses(circuit, false);
			        break;
	        }
		}

        private void MuteAllCircuitBandpasses(ICircuit circuit, bool doMute)
        {
            // Settings, recalculation, history and model-update work are held back while each
            // bandpass changes. Mediator listeners are told once, after all bandpasses are done.
            using (new SuspendAction(SuspendAction.SuspendActionType.SettingsChanged |
                                    SuspendAction.SuspendActionType.ContextRecalc |
                                    SuspendAction.SuspendActionType.HistoryRecord |
                                    SuspendAction.SuspendActionType.ModelUpdateRequests))
            {
                if (doMute)
                {
                    circuit.Bandpasses.ForEach(bp => bp.Mute());
                }
                else
                {
                    circuit.Bandpasses.ForEach(bp => bp.UnMute());
                }
            }
            MuteMediator.Instance.MutingChange();
        }

        /// <summary>
        /// Circuited with previous
        /// </summary>
        public bool IsCircuitedWithPrevious
        {
            get
            {
                // Checks every earlier slot, not only the adjacent one, so any earlier cell on the
                // same circuit counts.
                for (int row = 0; row < Location.Y; row++)
                {
                    if (ContainerVM.AreInSameCircuit(Stack, Slot, Stack, row))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Circuited with later
        /// </summary>
        public bool IsCircuitedWithLater
        {
            get
            {
                for (int row = Slot + 1; row < ContainerVM.GetSlotCount(Stack); row++)
                {
                    if (ContainerVM.AreInSameCircuit(Stack, Slot, Stack, row))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Determine if there is an illegal circuiting configuration
        /// </summary>
        public bool HasIllegalCircuitingConfiguration1
        {
            get
            {
                return HasIllegalCircuitingConfiguration(CircuitingButtonToggle1, HasSharedCircuit1, false);
            }
        }

        /// <summary>
        /// Determine if there is an illegal circuiting configuration
        /// </summary>
        public bool HasIllegalCircuitingConfiguration2
        {
            get
            {
                return HasIllegalCircuitingConfiguration(CircuitingButtonToggle2, HasSharedCircuit2, true);
            }
        }
        /// <summary>
        /// Determines whether the circuit holds more boxes than allowed
        /// </summary>
        /// <param name="isCircuitedWithAnotherBelow"> </param>
        /// <param name="hasSharedCircuit"></param>
        /// <param name="isRightSide"></param>
        /// <returns></returns>
        private bool HasIllegalCircuitingConfiguration(bool isCircuitedWithAnotherBelow,
                                                       bool hasSharedCircuit,
                                                       bool isRightSide)
        {
            // Can't be a problem if we're not in custom mode or if this circuit
            // is not on a bus.
            if (_parentModel.TopBoxCircuitMode != BasicCircuitModes.Custom ||
                (!isCircuitedWithAnotherBelow && !hasSharedCircuit))
            {
                return false;
            }

            // Counts speakers along the bus when the cell is bused downward, otherwise counts
            // cells on the same circuit in this column.
            int totalNumSpeakersOnCircuit = isCircuitedWithAnotherBelow
                                                ? ContainerVM.GetNumSpeakersOnBusCircuit(Stack, Slot, isRightSide)
                                                : ContainerVM.CircuitGridModel.NumSpeakersOnSameCircuitInColumn(Stack, Slot);

            var circuit = ContainerVM.GetCircuitAtPosition(Stack, Slot);
            var maxNumberOfBoxesAllowed = SpeakerArrayHelpers.GetMaximumNumberOfBoxesAllowed(circuit);

            return totalNumSpeakersOnCircuit > maxNumberOfBoxesAllowed;
        }

        /// <summary>
        /// Height of the circuit jumper
        /// </summary>
        public double CircuitJumperHeight
        {
            get
            {
                return Height + CircuitLineMargin;
            }
        }

        /// <summary>
        /// Offset of the circuit jumper
        /// </summary>
        public double CircuitJumperOffset
        {
            get
            {
                // Offset is measured from the top of the stack, so an empty first slot means the
                // stack is not laid out yet and no offset can be computed.
                if (ContainerVM == null || ContainerVM.GetItemAtPosition(Stack, 0) == null)
                    return 0;

                // need to know the Height of self, plus the
                // heights of everything above it.  Everything must have
                // the accurate Height in drawing at this point.

                // This method avoid all use of parentccell.locations.

                double sum = 0;
                // Sums the full heights of every cell above this one plus half of this cell's
                // height, so the jumper lands on this cell's vertical centre. Example: heights
                // 100, 80, 120 with Slot 2 give 100 + 80 + 60 = 240.
                for (int row = 0; row <= Slot; row++)
                {
                    IVenueItem cell = ContainerVM.GetItemAtPosition(Stack, row);
                    if (cell == null)
                    {
                        // Any gap in the stack makes the running sum meaningless, so the offset
                        // falls back to zero rather than returning a partial height.
                        return 0;
                    }

                    var itemHeight = ((ISimpleVenueItem)cell).ItemHeight;

                    if (row == Slot)
                        itemHeight /= 2;

                    sum += itemHeight;

                }


                // those configurations should be handled by the rulechecker,
                // but also by the UI, since the cells don't exist until
                // the shared circuit is moved.  

                return sum;

            }
        }


        /// <summary>
        /// Different algorithms for BUSs
        /// </summary>
        public int BusStrokeThickness1
        {
            get
            {
                // Non-mirrored buses are drawn wider when this cell is bused to the next one;
                // mirrored buses always use a fixed thin stroke.
                return (!ContainerVM.IsMirrored)
                           ? CircuitingButtonToggle1 == true
                                 ? 20
                                 : WireSeparation
                           : 8;
            }
        }

        /// <summary>
        /// Different algorithms for BUS
        /// alternative side...
        /// </summary>
        public int BusStrokeThickness2
        {
            get
            {
                return (!ContainerVM.IsMirrored)
                           ? CircuitingButtonToggle2 == true
                                 ? 20
                                 : WireSeparation
                           : 8;
            }
        }

        /// <summary>
        /// Margin that centers the circuit lines on the cell
        /// </summary>
        public Thickness CenterCellMargin
        {
            get
            {
                // find the width of the widest cell in all the cells
                // that we do our calculations from, minus the width of our cell,
                // halve it and put it into the second slot of margin.
                // Leave the first, third, and fourth slot 0.

                int wWidest = int.MinValue;
                int mySlot = 0;
                // The margin needs the widest cell in the whole stack, so every slot is visited
                // even after this cell's width is found.
                for (int i = 0; i < ContainerVM.GetSlotCount(Stack); i++)
                {
                    IVenueItem cell = ContainerVM.GetItemAtPosition(Stack, i);

                    // no work to do if we don't even have a cell
                    if (cell == null)
                    {
                        // A single missing cell aborts the scan and gives a zero margin, because
                        // the widest width cannot be known.
                        return new Thickness();
                    }

                    int width = ((ISimpleVenueItem)cell).ItemWidth;

                    if (i == Slot)
                    {
                        mySlot = width;
                    }

                    if (width > wWidest)
                    {
                        wWidest = width;
                    }
                }

                // center the circuit lines on the cell.
                double change = (wWidest - mySlot) / 2.0;
                return new Thickness(change, 0, 0, 0);
            }
        }

        /// <summary>
        /// The container's stacked-on-end transform
        /// </summary>
        public Transform StackedOnEndTransform
        {
            get
            {
                return ContainerVM.StackedOnEndTransform;
            }
        }

		/// <summary>
		/// This is unlikely to be used, but in case
        /// someone wants to know what the original Renderoperation
        /// was and have special controls for what is upper or lower,
        /// they can.
		/// </summary>        
        public Transform StackedOnEndTransformInverse
        {
            get
            {
                // The cast yields null if the inverse is not a MatrixTransform.
                return ContainerVM.StackedOnEndTransform.Inverse as MatrixTransform;
			}
		}

		/// <summary>
		/// Raises change notifications for all cell bindings
		/// </summary>
		public void RefreshCellBindings(bool IsStackedOnEnd)
		{
            NotifyOfPropertyChange(() => CircuitJumperOffset);
            NotifyOfPropertyChange(() => CenterCellMargin);
            NotifyOfPropertyChange(() => CircuitVisibility1);
            NotifyOfPropertyChange(() => CircuitVisibility2);
            NotifyOfPropertyChange(() => HasSharedCircuit1);
            NotifyOfPropertyChange(() => HasSharedCircuit2);
            NotifyOfPropertyChange(() => CircuitingButtonToggle1);
            NotifyOfPropertyChange(() => CircuitingButtonToggle2);
            NotifyOfPropertyChange(() => CircuitConnectorVisibility1);
            NotifyOfPropertyChange(() => CircuitConnectorVisibility2);
            NotifyOfPropertyChange(() => CircuitBusVisibility1);
            NotifyOfPropertyChange(() => CircuitBusVisibility2);
            NotifyOfPropertyChange(() => CircuitConnectorColor1);
            NotifyOfPropertyChange(() => CircuitConnectorColor2);
            NotifyOfPropertyChange(() => CircuitBusColor1);
            NotifyOfPropertyChange(() => CircuitBusColor2);
            NotifyOfPropertyChange(() => HasIllegalCircuitingConfiguration1);
            NotifyOfPropertyChange(() => HasIllegalCircuitingConfiguration2);
            NotifyOfPropertyChange(() => CircuitJumperEnabled1);
            NotifyOfPropertyChange(() => CircuitJumperEnabled2);

            // This next big ugly block kick-starts the geometry updates
        	NotifyOfPropertyChange(() => BusStrokeThickness1);
            NotifyOfPropertyChange(() => BusStrokeThickness2);
            NotifyOfPropertyChange(() => CircuitConnectorGeometry1);
            NotifyOfPropertyChange(() => CircuitConnectorGeometry2);
            NotifyOfPropertyChange(() => CircuitBusGeometry1);
            NotifyOfPropertyChange(() => CircuitBusGeometry2);

			// CircuitPicker stuff
			NotifyOfPropertyChange(() => CircuitPickerImageSourcePrev1);
			NotifyOfPropertyChange(() => CircuitPickerImageSourceLater1);
			NotifyOfPropertyChange(() => CircuitPickerImageSourcePrev2);
			NotifyOfPropertyChange(() => CircuitPickerImageSourceLater2);
			NotifyOfPropertyChange(() => CircuitPickerVisPrev1);
			NotifyOfPropertyChange(() => CircuitPickerVisPrev2);
			NotifyOfPropertyChange(() => CircuitPickerVisLater1);
			NotifyOfPropertyChange(() => CircuitPickerVisLater2);

			// Picker Picture stuff
			NotifyOfPropertyChange(() => CircuitPickerImageSourcePrev1);

			//DF Offset
			NotifyOfPropertyChange(() => GridLocation);

			// Column visibility is refreshed only for stacks stood on end.
			if (IsStackedOnEnd)
			{
                // This was added for the column visibility in GridViewSOET
				NotifyOfPropertyChange(() => IsGsoeColumn0Visible);
				NotifyOfPropertyChange(() => IsGsoeColumn2Visible);
			}
		}

		#endregion Notification Updates

		#region implementations

		/// <summary>
		/// Get ISelectable : This is the clone for cpabs...
		/// implemented only in explict ssance so that we request it
		/// when the consumer requests it.
		/// </summary>
		ISelectable IMyParentHandlesSelection.Parent
		{
			get { return _parentSelectable; }
			set { _parentSelectable = value; }
		}

		#endregion implementations
	}
}
