/*
 * Base view model for resizable, non-physical items placed on a surface. Construction registers
 * the item with the undo store under its model key and creates a resize decorator for it. Dispose
 * removes that registration and disposes the decorator before the base cleanup runs. Locking and
 * the read-only flag both feed CanResize, which in turn gates CanMove. When Locked changes, the
 * decorator is told to re-read CanResize. Sizes, minimum sizes and the selection stroke are all
 * derived from the model's grid size.
 */
namespace Controls.ViewModels
{
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Interfaces;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Windows;
    using System.Windows.Media;
    using TELTANEX.VALRIBEX.Controls;
    using PMComponents;
    using Utilities;
    using Utilities.ViewModels;
    using Colors = System.Windows.Media.Colors;

    /// <summary>
    /// A base class for non-physical elements
    /// </summary>
    public abstract class SimpleItemViewModel : VenueItemViewModel<IResizableModel>, ISimpleObject
    {
        #region Fields

        protected ResizeDecoratorViewModel<IVenueElementKey> _resizeDecorator;
        protected IViewModelUndoStore _undoStore;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Constructs a new instance of <see cref="SimpleItemViewModel"/>.
        /// </summary>
        public SimpleItemViewModel
            (IResizableModel model,
             ISurface parent,
             IVenueViewModelFactory venueViewModelFactory,
             IEventAggregator events,
             IStateMachine stateMachine,
             IViewModelUndoStore undoStore)
            : base(model, parent, venueViewModelFactory, events, stateMachine)
        {
            _undoStore = undoStore;
            // Registration comes before the decorator is built, and the decorator receives the
            // same undo store and the item's Key.
            _undoStore.Add(model.Key, this);

            _resizeDecorator = new ResizeDecoratorViewModel<IVenueElementKey>(this, parent.GridInfo, parent, Key, undoStore);
        }

        #endregion // Constructor

        public override void Dispose()
        {
            // Undoes the constructor's registration under Key before the decorator and base are
            // torn down.
            _undoStore.Remove(Key);
            _resizeDecorator.Dispose();
            base.Dispose();
        }

        #region Properties

        [TypeConverter(typeof(BrushToButtonStringConverter))]
        [Description("The background color of this object.")]
        [Category("General")]
        [PropertyOrder(0)]
        [DisplayName("Background")]
        [Editor(typeof(Foundation.ColorEditor), typeof(UITypeEditor))]
        [ColorEditorType(ColorEditorTypeAttribute.EditorTypes.COMPLETE)]
        public Brush Background
        {
            get { return _model.Background; }
            set
            {
                // Brushes are frozen before they reach the model, which makes them read-only and
                // usable from other threads. The value must be non-null, because IsFrozen is read
                // first.
                if(!value.IsFrozen)
                {
                    value.Freeze();
                }

                _model.Background = value;
                                                             
                NotifyOfPropertyChange("Background");                
            }
        }
               
        /// <summary>
        /// Gets/sets a value that when true locks the element from resizing or movement.
        /// </summary>
        [Category("General")]
        [Description("Lock the object from movement and resizing")]
        [PropertyOrder(20)]
        [DisplayName("Locked")]
        [TeltaNexDefaultValueStringAttribute("false")]
        public bool Locked
        {
            get { return _model.IsLocked; }
            set
            {
                // Changing the lock changes CanResize, and through it CanMove.
                _model.IsLocked = value;

                // Locked affects these, so notify of changed values
                ResizeDecorator.NotifyOfPropertyChange(() => ResizeDecorator.CanResize);
            }
        }

        public override bool IsReadOnly
        {
            get { return ((ISimpleVenueItem)Model).IsReadonly; }
        }

        [Browsable(false)]
        public override bool CanResize
        {
            // When locked you can't resize, as resizing is a form of movement
            get {  return !Locked && !IsReadOnly; }
        }

        [Browsable(false)]
        public override bool CanMove
        {
            // CanResize is false when the item is locked or read-only, so such items cannot move
            // even where the base allows it.
            get { return base.CanMove && CanResize; }
        }

        [Browsable(false)]
        public double Width
        {
            get { return _model.ItemWidth; }
            set
            {
                // The model holds whole numbers, so a fractional size is truncated, e.g. 10.7 is
                // stored as 10. RectangleBounds is notified because it is derived from the size.
                _model.ItemWidth = (int)value;

                NotifyOfPropertyChange("Width");
                NotifyOfPropertyChange("RectangleBounds");
            }
        }

        [Browsable(false)]
        public double Height
        {
            get { return _model.ItemHeight; }
            set
            {
                _model.ItemHeight = (int)value;

                NotifyOfPropertyChange("Height");
                NotifyOfPropertyChange("RectangleBounds");
            }
        }

        [Browsable(false)]
        public double MinimumWidth
        {
            // One grid cell is the smallest allowed width, and MinimumHeight below follows the
            // same rule.
            get { return _model.GridSize; }
        }

        [Browsable(false)]
        public double MinimumHeight
        {
            get { return _model.GridSize; }
        }

        [Browsable(false)]
        public virtual IList<ISelectable> Children
        {
            // Note elements don't have children but containers do and we want to be
            // able to select the both on click event
            get { return new List<ISelectable>(); }
        }

        [Browsable(false)]
        public ResizeDecoratorViewModel<IVenueElementKey> ResizeDecorator
        {
            get
            {
                return _resizeDecorator;
            }
        }

        [Browsable(false)]
        public double SelectionStrokeThickness
        {
            get
            {
                // Half a grid cell, rounded with Math.Round's default round-to-even rule. A grid
                // size of 10 gives 5, and a grid size of 5 gives 2.5, which rounds to 2.
                return System.Math.Round(this._model.GridSize * 0.5);
            }
        }

        /// <summary>
        /// Indicates wether or not the object should be able to be deleted.
        /// </summary>
        [Browsable(false)]
        public override bool CanDelete
        {
            // Uses the same read-only flag as IsReadOnly, so read-only items can never be deleted.
            get { return !((ISimpleVenueItem)Model).IsReadonly; }
        }

        /// <summary>
        /// Called when the Resizer starts resizing, disables location undo
        /// </summary>
        public void ResizeStarted()
        {
            // Turns off location undo for the length of a resize. ResizeComplete turns it back on,
            // so the two calls must come in pairs.
            DisableLocationUndo = true;
        }

        /// <summary>
        /// Called when the Resizer finishes resizing, re-enables location undo
        /// </summary>
        public void ResizeComplete(Size initialSize, Point initialLocation)
        {
            DisableLocationUndo = false;
        }

        #endregion // Properties

        #region Derived Elements

        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                // Skips repeated sets, so bindings are not notified when nothing changed.
                if (_isSelected == value)
                    return;

                _isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
                // SelectionBrush depends on the selection state, so it is refreshed together with
                // IsSelected.
                NotifyOfPropertyChange(() => this.SelectionBrush);
            }
        }
             
        public override bool IsSelectable
        {
            get
            {
                // Nothing can be selected while the state machine is in Play mode.
                return base.IsSelectable && !_stateMachine.IsInMode(RunVenueModes.Play);
            }
        }

        #endregion // Derived Elements
    }
}
