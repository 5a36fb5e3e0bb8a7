/*
 * View model for text elements that adds a foreground brush, a font size and text handling on top
 * of the simple item base. The model is viewed as an ITextModel for its text-specific values. The
 * venue view model is kept so that clearing a text label can remove it from the venue.
 */
namespace Controls.ViewModels
{
    using Caliburn.Micro;
    using Foundation.Interfaces;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Windows.Media;
    using TELTANEX.VALRIBEX.Controls;
    using Utilities;
    using Foundation;

    /// <summary>
    /// A base class for non-physical Text Elements
    /// </summary>
    public class TextViewModel : SimpleItemViewModel
    {
        #region Fields

        private ITextModel _text;
        private IVenueViewModel _venueViewModel;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Constructs a new instance of <see cref="TextViewModel"/>.
        /// </summary>
        public TextViewModel
            (IResizableModel model,
             ISurface parent,
             IVenueViewModelFactory venueViewModelFactory,
             IEventAggregator events,
             IVenueViewModel venueViewModel,
             IStateMachine stateMachine,
             IViewModelUndoStore undoStore)
            : base(model, parent, venueViewModelFactory, events, stateMachine, undoStore)
        {
            // The cast yields null for a model that is not an ITextModel, and the text properties
            // below then cannot be read or set.
            _text = model as ITextModel;
            _venueViewModel = venueViewModel;            
        }

        #endregion // Constructor

        #region Properties

        [Category("General")]
        [TypeConverter(typeof(BrushToButtonStringConverter))]
        [PropertyOrder(1)]
        [DisplayName("Foreground")]
        [Editor(typeof(Foundation.ColorEditor), typeof(UITypeEditor))]
        [ColorEditorType(ColorEditorTypeAttribute.EditorTypes.COMPLETE)]
        [Description("The color of the text.")]
        public Brush Foreground
        {
            get { return _text.Foreground; }
            set
            {
                // Same freezing rule as Background: the brush is made read-only before it is
                // stored, so the value must be non-null.
                if (!value.IsFrozen)
                {
                    value.Freeze();
                }

                _text.Foreground = value;

                NotifyOfPropertyChange("Foreground");
            }
        }

        [Category("General")]
        [PropertyOrder(0)]
        [DisallowsMultiSelectionEditing]
        [DisplayName("Text")]
        [Description("The text of this text label.")]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                // Clearing the text of a text model deletes the element from the venue instead of
                // storing an empty name. For other models, blank text is stored like any other
                // value. This setter raises no Name notification itself.
                if (string.IsNullOrWhiteSpace(value) && _text.IsTextModel)
                {
                    _venueViewModel.RemoveElements(new List<IVenueObject>() { this });
                }
                else
                {
                    base.Name = value;
                }
            }
        }

        /// <summary>
        /// Virtual so derived elements can override it, as NoteViewModel does to hide it from the
        /// property grid.
        /// </summary>
        [Description("The size of the text.")]
        [Category("General")]
        [PropertyOrder(10)]
        [DisplayName("Font Size")]
        public virtual int FontSize
        {
            get { return _text.FontSize; }
            set
            {
                _text.FontSize = value;

                NotifyOfPropertyChange("FontSize");
            }
        }

        #endregion // Properties
    }
}
