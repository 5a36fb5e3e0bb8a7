/*
 * Base control for items drawn in the venue. It builds its own content as a Grid holding a single
 * Border, shows whatever UIElement is set as ChildElement inside that Border, and reaches its view
 * model through DataContext. Hovering shows and hides the view model's Highlight overlay. Hit
 * testing walks up the visual tree to the nearest VenueElement. The busy cursor can be updated
 * from any thread because the call is marshalled to the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Foundation.Interfaces;
using PMComponents.Interfaces;
using PMComponents.ViewModels;

namespace PMComponents.Views
{
    public class VenueElement : UserControl, IDisposable
    {
        private static readonly DependencyProperty LabelColorProperty = DependencyProperty.Register("LabelColor", typeof(Brush), typeof(VenueElement),
            new PropertyMetadata(LabelColorChangedCallback));

        /// <summary>
        /// The callback puts the new value into the main Border; setting null leaves the previous
        /// child in place.
        /// </summary>
        private static readonly DependencyProperty ChildElementProperty = DependencyProperty.Register("ChildElement", typeof(UIElement), typeof(VenueElement),
            new PropertyMetadata(ChildElementChangedCallback));

        /// <summary>
        /// Applied as this control's FontSize when the content is built.
        /// </summary>
        protected static readonly int LabelFontSize = 42;

        private Grid _mainGrid;
        private Border _mainBorder;
        private ViewModelBase _viewModel;

        public delegate void BusyStatusChangedDelegate(bool isBusy);

        public VenueElement()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Links the view model and the view both ways before building content, so the view model's
        /// View is this element.
        /// </summary>
        protected VenueElement(IViewModel model)
        {
            DataContext = model;
            model.View = this;
            InitializeComponent();
        }

        /// <summary>
        /// Builds the visual tree in code; the hover handlers hooked here are unhooked in Dispose.
        /// </summary>
        private void InitializeComponent()
        {
            FontSize = LabelFontSize;
            _mainGrid = new Grid();
            _mainBorder = new Border();
            _mainGrid.Children.Add(_mainBorder);
            Grid.SetRow(_mainBorder,0);
            Grid.SetColumn(_mainBorder,0);
            MouseEnter += VenueElement_MouseEnter;
            MouseLeave += VenueElement_MouseLeave;
            Content = _mainGrid;
        }

        public virtual void Dispose()
        {
            MouseEnter -= VenueElement_MouseEnter;
            MouseLeave -= VenueElement_MouseLeave;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Only a live view model enables the element and restores full opacity; otherwise
            // IsEnabled and Opacity keep their current values.
            if (Viewmodel != null )
            {
                IsEnabled = true;
                Opacity = 1.0;
            }
        }

        public ViewModelBase Viewmodel 
        {
            get
            {
                // Re-read from DataContext on each access. It returns null when DataContext is not
                // a ViewModelBase or when that view model has been disposed, so callers treat
                // disposed models as absent.
                _viewModel = DataContext as ViewModelBase;
                if (_viewModel != null && _viewModel.IsDisposed)
                    return null;
                return _viewModel;
            }
        }

        public virtual Brush LabelColor
        {
            get { return (Brush)GetValue(LabelColorProperty); }
            set { SetValue(LabelColorProperty, value); }
        }
        
        public UIElement ChildElement
        {
            get { return (UIElement)GetValue(ChildElementProperty); }
            set { SetValue(ChildElementProperty, value); }
        }

        protected Grid MainGrid
        {
            get
            { return _mainGrid; }
            set
            { _mainGrid = value; }
        }

        public Border MainBorder
        {
            get { return _mainBorder; }
            set { _mainBorder = value; }
        }

        private void VenueElement_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shows the Highlight overlay while the pointer is over the element; without a live
            // view model or a Highlight entry nothing changes.
            if(Viewmodel == null || Viewmodel.StatusFilters == null)
                return;
            if (Viewmodel.StatusFilters.ContainsKey(ViewModelBase.ElementState.Highlight))
                Viewmodel.StatusFilters[ViewModelBase.ElementState.Highlight]
                    .Visibility = Visibility.Visible;
        }

        private void VenueElement_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Viewmodel == null || Viewmodel.StatusFilters == null)
                return;
            if (Viewmodel.StatusFilters.ContainsKey(ViewModelBase.ElementState.Highlight))
                Viewmodel.StatusFilters[ViewModelBase.ElementState.Highlight]
                    .Visibility = Visibility.Hidden;
        }

        public virtual void Update()
        {
        }

        internal void UpdateBusyCursor(bool isBusy)
        {
            // When called off the UI thread, the method queues itself on the dispatcher
            // asynchronously and returns, so the cursor changes later on the UI thread.
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new BusyStatusChangedDelegate(UpdateBusyCursor), new object[] { isBusy });
                return;
            }

            Cursor = (isBusy) ? Cursors.Wait : Cursors.Arrow;

            // this is force the ContextMenu to be updated as IsEnabled is true. ... Needs to be true when Connected Devices are added/removed
            CommandManager.InvalidateRequerySuggested();
        }

        private static void LabelColorChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            return;
        }

        private static void ChildElementChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var ve = obj as VenueElement;
            var newElement = e.NewValue as UIElement;
            if (ve != null && newElement != null)
                ve._mainBorder.Child = newElement;
        }

        private static void PresenterPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            return;
        }

        public virtual void EnableElement(bool enable)
        {
            IsEnabled = enable;
        }

        protected void EnableChildren(bool enable, System.Collections.Generic.List<IDeviceViewModel> viewModels)
        {
            Opacity = 1;
            foreach (var child in viewModels)
            {
            }
        }

        /// <summary>
        /// Hit-tests at offset in the element's coordinates, then climbs parents from the visual
        /// that was hit until it reaches a VenueElement, so the nearest enclosing one wins. For
        /// example, a label inside a child element nested in this one returns the child. The result
        /// is null when nothing is hit or no VenueElement lies on the path to the root.
        /// </summary>
        public static VenueElement VenueElementHitTest(Visual element, Point offset)
        {
            var result = VisualTreeHelper.HitTest(element, offset);
            if (result != null)
            {
                DependencyObject visual = result.VisualHit as DependencyObject;
                while (!(visual is VenueElement) && visual != null)
                {
                    visual = VisualTreeHelper.GetParent(visual);
                }
                return visual as VenueElement;
            }
            return null;
        }

        /// <summary>
        /// Falls back to this element when the hit test finds no VenueElement.
        /// </summary>
        public virtual UIElement GetDesiredSelection(Point point)
        {
            var result = VenueElementHitTest(this, point);
            return result ?? this;
        }

        /// <summary>
        /// Attemps to change the name of the underlying data model
        /// </summary>
        /// <param name="name">The new name of the Element</param>
        public virtual void ChangeName(string name)
        {
            // Requires a non-null name and a live view model; e.g. "  Rack 1 " is stored as "Rack
            // 1".
            name = name.Trim();

            // A name that is unchanged, or empty after trimming (such as a name of only spaces),
            // is ignored.
            if (Viewmodel.Name == name || String.IsNullOrEmpty(name))
                return;

            Viewmodel.Name = name;
        }
    }
}
