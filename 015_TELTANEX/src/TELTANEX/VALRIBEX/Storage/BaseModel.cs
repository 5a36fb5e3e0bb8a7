/*
 * Base for visible model objects, built on Caliburn.Micro's PropertyChangedBase. It keeps a
 * visibility flag and a z-order index that raise property-change notifications. It also offers
 * static shortcuts to the key factory and the HiQnet state-variable and object managers.
 */
using Caliburn.Micro;
using Foundation.Interfaces;
using System.ComponentModel;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public abstract class BaseModel : PropertyChangedBase, IVisible
    {
        #region Protected members
        protected int _zOrderIndex;
        /// <summary>
        /// Models start visible until IsVisible is set to false.
        /// </summary>
        protected bool _isVisible = true;
        #endregion Protected members
        [Browsable(false)]
        protected static IVenueElementKeyFactory KeyFactory
        {
            get { return VenueElementKeyFactory.Instance; }
        }

        protected static IHiQnetStateVariableCollectionManager HQStateVariableManager
        {
            get { return HiQnetStateVariableCollectionManager.Instance; }
        }

        protected static IHiQnetObjectCollectionManager HQObjectManager
        {
            get { return HiQnetObjectCollectionManager.Instance; }
        }

        #region IVisible Members

        [Browsable(false)]
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                // Notifies only when the value really changes.
                if (!_isVisible.Equals(value))
                {
                    _isVisible = value;
                    NotifyOfPropertyChange(() => IsVisible);
                }
            }
        }

        [Browsable(false)]
        public int ZIndex
        {
            get
            {
                return _zOrderIndex;
            }
            set
            {
                // Unlike IsVisible, this notifies on every assignment, even of the same value.
                _zOrderIndex = value;
                NotifyOfPropertyChange(() => ZIndex);
            }
        }
        #endregion

        public IStateMachine StateMachine
        {
            // Looked up from the service locator on each access, not cached.
            get { return ServiceLocator.Instance.GetService<IStateMachine>(); }
        }

    }
}
