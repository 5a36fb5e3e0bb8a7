/*
 * Abstract base for the view models of venue elements. It keeps the wrapped IVenueItem model, a
 * location, selection state and a per-instance map of status overlay rectangles, and it orders
 * elements for alignment through Compare. Derived classes supply Key, Name, Width, Height and
 * ParentPath, and Rectangle combines Location with Width and Height. A VenueElement links itself
 * to its view model through the View property. That view's hover handlers, together with Select
 * and Unselect here, show or hide the matching overlay rectangles. The XML and readdress members
 * are overridable defaults that do nothing or return a fixed value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using System.Xml.Linq;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using PMComponents.Interfaces;
using PMComponents.Views;
using Utilities;

namespace PMComponents.ViewModels
{
    public abstract class ViewModelBase : NotificationBase, IViewModel, IAlignable<Point>, ILocation<Point>, IDisposable, ILinqXml, IStreamXml, ISelectable, ISimpleSelectable
    {
        public enum ElementState
        {
            Selected,
            Locate,
            Warning,
            Error,
            Offline,
            Highlight,
            Notify,
            Fault
        }

        private static readonly Color _errorColor = Color.FromArgb(64, 255, 0, 0);
        private static readonly Color _locateColor = Color.FromArgb(51, 0, 0, 255);
        private static readonly Color _offlineColor = Color.FromArgb(95, 255, 255, 255);
        private static readonly Color _selectedColor = Color.FromArgb(200, 200, 106, 0);
        private static readonly Color _warningColor = Color.FromArgb(76, 255, 255, 0);
        private static readonly Color _highlightColor = Color.FromArgb(64, 255, 215, 0);

        /// <summary>
        /// Fault shares the warning color and Notify has no entry, so reading Notify through the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<ElementState, Color> StatusColors = new Dictionary<ElementState, Color>()
        {
            {ElementState.Locate, _locateColor },
            {ElementState.Warning, _warningColor},
            {ElementState.Error, _errorColor},
            {ElementState.Offline, _offlineColor},
            {ElementState.Selected, _selectedColor},
            {ElementState.Highlight, _highlightColor},
            {ElementState.Fault, _warningColor }
        };

        /// <summary>
        /// Per-instance map from a state to the overlay rectangle that shows it. It starts empty,
        /// and when a state has no entry the selection and hover code skip the visibility change.
        /// </summary>
        public Dictionary<ElementState, Rectangle> StatusFilters = new Dictionary<ElementState, Rectangle>();

        IVenueItem _model;

        bool _isDisposed;

        protected ViewModelBase(IVenueItem model)
        {
            _model = model;
        }

        [Browsable(false)]
        public abstract IVenueElementKey Key { get; }

        [PropertyOrder(100)]
        public abstract string Name { get; set; }

        [Browsable(false)]
        public abstract int Width { get; }

        [Browsable(false)]
        public abstract int Height { get; }

        [Browsable(false)]
        public abstract string ParentPath { get; }

        public virtual IVenueItem Model
        {
            get { return _model; }
            set { _model = value; }
        }

        /// <summary>
        /// Only sets the flag, and repeated calls return early; once it is set,
        /// VenueElement.Viewmodel returns null for this instance.
        /// </summary>
        public virtual void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
        }

        public virtual VenueElement View { get; set; }

        public bool IsDisposed { get { return _isDisposed; } }

        private Point _location;

        [Browsable(false)]
        public virtual Rect Rectangle
        { 
            // Rebuilt on each read from the current Location and the derived Width and Height;
            // e.g. Location (10, 20) with Width 100 and Height 50 gives a Rect spanning x 10 to
            // 110 and y 20 to 70.
            get { return new Rect(_location.X, _location.Y, (double)Width, (double)Height); } 
        }

        [Browsable(false)]
        public Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                // Raises the change notification for Location through an expression that names the
                // property.
                this.OnPropertyChanged(o => o.Location);
            }
        }
        public virtual bool IsEditing { get { return false; } }

        public virtual bool ShowDeviceNames { get; set; }

        public virtual void Select()
        {
            // IsSelected is set either way; the Selected overlay is shown only when one is
            // registered.
            IsSelected = true;
            if (StatusFilters.ContainsKey(ElementState.Selected))
                StatusFilters[ElementState.Selected].Visibility = Visibility.Visible;
        }
        
        public virtual void Unselect()
        {
            IsSelected = false;
            
            if (StatusFilters.ContainsKey(ElementState.Selected))
                StatusFilters[ElementState.Selected].Visibility = Visibility.Hidden;
        }

        public virtual bool IsSelected { get; set; }

        public virtual bool IsElementAtOffsetSelected(Point pointOffset)
        {
            return IsSelected;
        }

        /// <summary>
        /// Hit-tests the view's MainBorder and falls back to the view itself when no VenueElement
        /// is under the point, so View must be set before this is called.
        /// </summary>
        public virtual UIElement GetDesiredSelection(Point point)
        {
            return VenueElement.VenueElementHitTest(View.MainBorder, point) ?? View as UIElement;
        }

        public bool CanMove { get; set; }

        /// <summary>
        /// With LeftToRight the comparison is ascending; otherwise the arguments are swapped and it
        /// is descending. The Horizontal axis orders by X and falls back to Y only when the X
        /// values are equal, and any other axis orders by Y alone. E.g. with this at (10, 5) and
        /// other at (20, 0), LeftToRight Horizontal gives a negative result, LeftToRight Vertical
        /// gives a positive one, and the reverse order with Horizontal gives a positive one.
        /// </summary>
        public virtual int Compare(IAlignable<Point> other, LayoutAxis axis, LayoutOrder order, bool useAnchorPoints)
        {
            int xComp1 = Comparer<double>.Default.Compare(_location.X, other.Location.X);
            int xComp2 = Comparer<double>.Default.Compare(other.Location.X, _location.X);
            int yComp1 = Comparer<double>.Default.Compare(_location.Y, other.Location.Y);
            int yComp2 = Comparer<double>.Default.Compare(other.Location.Y, _location.Y);

            if (order == LayoutOrder.LeftToRight)
            {
                if (axis == LayoutAxis.Horizontal && xComp1 != 0)
                {
                    return xComp1;
                }
                return yComp1;
            }

            else
            {
                if (axis == LayoutAxis.Horizontal && xComp2 != 0)
                {
                    return xComp2;
                }
                return yComp2;
            }
        }

        public virtual bool AllowsNameChange() { return true; }

        /// <summary>
        /// Attempts to readdress the viewmodel to a new address;
        /// </summary>
        /// <param name="address">The address that should be assigned.</param>
        /// <returns>If the Device could be addressed, return true, otherwise false</returns>
        public virtual bool Readdress(ushort address) { return true; }

        public virtual void ToXml(XmlTextWriter writer) { }
        /// <summary>
        /// The base version returns null; derived classes override it to build their own element.
        /// </summary>
        public virtual XElement ToXml() 
        {
            return null;
        }

        public void FromXml(XmlTextReader reader)
        { 
        }
        public virtual void FromXml(XElement r) { }

        public virtual void RemoveViewModels(){}
    }
}
