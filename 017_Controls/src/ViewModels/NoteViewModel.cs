/*
 * Turns the text element it derives from into an editable note. A note is created in editing mode;
 * a double-click re-enters that mode and Hide leaves it. While the note is not editing,
 * RectangleBounds shrinks it to a quarter of its size at the same location. NoteRectangle always
 * gives the full-size bounds.
 */
namespace Controls.ViewModels
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    using Caliburn.Micro;

    using Foundation;
    using Foundation.Interfaces;

    using TELTANEX.VALRIBEX.Controls;
    using Utilities;

    public class NoteViewModel : TextViewModel, IDoubleClickAction
    {
        protected bool _isEditing;

        public NoteViewModel(IResizableModel model, ISurface parent, IVenueViewModelFactory venueViewModelFactory,
            IEventAggregator events, IVenueViewModel venueViewModel, IStateMachine stateMachine, IViewModelUndoStore undoStore)
            : base(
                model, parent, venueViewModelFactory, events, venueViewModel, stateMachine, undoStore)
        {
            // Starts in editing mode, so a newly created note is shown at full size.
            _isEditing = true;
        }

        [DisallowsMultiSelectionEditing]
        [Description("The text displayed by this note.")]
        [DisplayName("Text")]
        [PropertyOrder(0)]
        [Category("General")]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                // Raises the Name change itself after the base setter runs. The base setter
                // handles blank text on a text model by removing the element instead of storing
                // it.
                base.Name = value;
                NotifyOfPropertyChange("Name");
            }
        }
    
        [Browsable(false)]
        public override int FontSize
        {
            get { return base.FontSize; }
            set { base.FontSize = value; }
        }

        [Browsable(false)]
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                _isEditing = value;
                NotifyOfPropertyChange("IsEditing");
                // RectangleBounds depends on _isEditing, so bound views must re-read the bounds
                // whenever the editing mode changes.
                NotifyOfPropertyChange("RectangleBounds");
            }
        }

        [Browsable(false)]
        public override Rect RectangleBounds
        {
            get
            {
                // A collapsed note is scaled by ScaleFactor and keeps the same Location, e.g. a
                // 200 by 100 note becomes 50 by 25.
                if (!_isEditing)
                {
                    Size newSize = new Size(base.RectangleBounds.Width * ScaleFactor, base.RectangleBounds.Height * ScaleFactor);
                    return new Rect(this.Location, newSize);
                }

                return base.RectangleBounds;
            }
        }

        [Browsable(false)]
        public Rect NoteRectangle
        {
            get { return base.RectangleBounds; }
        }

        [Browsable(false)]
        public double ScaleFactor
        {
            get { return 0.25; }
        }

        [Browsable(false)]
        public double Padding
        {
            // A quarter of a grid cell, e.g. a grid size of 20 gives 5.
            get { return _model.GridSize * 0.25; }
        }

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            IsEditing = true;
        }

        public void Hide()
        {
            IsEditing = false;
        }

        [Browsable(false)]
        public bool CanDoubleClickNonSelectable
        {
            get { return false; }
        }
    }
}
