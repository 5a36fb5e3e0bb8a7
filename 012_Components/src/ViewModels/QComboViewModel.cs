using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Foundation;
using Foundation.Interfaces;
using System.Collections;
using PMComponents;

namespace Components.ViewModels
{
    public class QComboViewModel : QListViewModel, IQSurfaceControlViewModel
    {
        private IQViewModel _wrappedQViewModel;

        public QComboViewModel(IQMultiParameterModel model)
            : base(model)
        {
            // have this control wrap itself for simpler implementation
            WrappedQViewModel = this;
        }

        public IQViewModel WrappedQViewModel
        {
            get { return _wrappedQViewModel; }
            set
            {
                _wrappedQViewModel = value;

                // Null is accepted; the field is cleared and no Wrapper is touched.
                if (_wrappedQViewModel != null)
                {
                    _wrappedQViewModel.Wrapper = this;
                }
            }
        }

        #region IQSurfaceControlViewModel Members

        public void SetSelectability(bool isSelectable)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region IResizableObject Members
        public double Height
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public double Width
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public double MinimumHeight
        {
            get { throw new NotImplementedException(); }
        }

        public double MinimumWidth
        {
            get { throw new NotImplementedException(); }
        }

        public double SelectionStrokeThickness
        {
            get { throw new NotImplementedException(); }
        }

        public bool CanResize
        {
            get { throw new NotImplementedException(); }
        }

        public void ResizeStarted()
        {
            throw new NotImplementedException();
        }

        public void ResizeComplete(Size initialSize, Point initialLocation)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IMovable Members
        public Point DoLocationChange(Point newLocation)
        {
            throw new NotImplementedException();
        }

        public bool CanMove
        {
            get { throw new NotImplementedException(); }
        }
        #endregion

        #region ISurfaceObject Members
        public bool CanDelete
        {
            get { throw new NotImplementedException(); }
        }

        public bool CanCutAndCopy
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Plain stored value with no change notification.
        /// </summary>
        public double SurfaceScale { get; set; }
        #endregion

        #region ISelectable Members
        public void Select()
        {
            throw new NotImplementedException();
        }

        public void Unselect()
        {
            throw new NotImplementedException();
        }

        public bool IsElementAtOffsetSelected(Point pointOffset)
        {
            throw new NotImplementedException();
        }

        public UIElement GetDesiredSelection(Point point)
        {
            throw new NotImplementedException();
        }

        public bool IsSelectable
        {
            get { throw new NotImplementedException(); }
        }
        
        /// <summary>
        /// Stored only; setting it raises no property change and selects nothing.
        /// </summary>
        public bool IsSelected { get; set; }

        public System.Windows.Rect RectangleBounds
        {
            get { throw new NotImplementedException(); }
        }

        public int ExclusiveSelectionPriority
        {
            get { throw new NotImplementedException(); }
        }
        #endregion

        #region IVisible 
        /// <summary>
        /// Stored only; it has no effect on visibility by itself.
        /// </summary>
        public bool IsVisible { get; set; }
        #endregion

        #region IZIndex Members

        public int ZIndex { get; set; }

        #endregion

        #region INotifyPropertyChangedEx Members

        public bool IsNotifying {
            get {
                throw new NotImplementedException();
            }
            set {
                throw new NotImplementedException();
            }
        }

        public void NotifyOfPropertyChange(string propertyName) {
            throw new NotImplementedException();
        }

        #endregion

        public void Refresh()
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.IList<ISelectable> Children {
            get { throw new NotImplementedException(); }
        }

        #region IHaveDataModel<IResizableModel> Members

        public IResizableModel Model {
            get { throw new NotImplementedException(); }
        }

        public IVenueDisplayOptions DisplayOptions {
            get { throw new NotImplementedException(); }
        }


        #endregion
        #region IVenueObject Members


        public DeviceContainerType ContainerType {
            get { throw new NotImplementedException(); }
        }

        #endregion
        #region INameable Members

        public string Name {
            get {
                throw new NotImplementedException();
            }
            set {
                throw new NotImplementedException();
            }
        }

        #endregion
        #region IEquatable<IVenueObject> Members

        public bool Equals(IVenueObject other) {
            throw new NotImplementedException();
        }

        #endregion
        #region IHiddenProperties Members

        public ArrayList HiddenProperties {
            get { throw new NotImplementedException(); }
        }

        public ArrayList FactoryHiddenProperties {
            get { throw new NotImplementedException(); }
        }

        public ArrayList DynamicHiddenProperties {
            get { throw new NotImplementedException(); }
        }

        public bool IsHiddenProperty(string propertyName) {
            throw new NotImplementedException();
        }

        #endregion
        #region IHandleModeChanged<IModeChangedMessage> Members

        public void Handle(IModeChangedMessage message) {
            throw new NotImplementedException();
        }

        #endregion
        #region IHaveExtendedRectangleBounds Members

        public System.Windows.Rect ExtendedRectangleBounds {
            get { throw new NotImplementedException(); }
        }

        #endregion
        public void ResetContextMenu()
        {
            throw new NotImplementedException();
        }
    }
}
