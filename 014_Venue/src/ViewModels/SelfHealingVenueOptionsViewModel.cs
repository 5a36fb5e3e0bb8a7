/*
 * Options page for the self-healing setting; it edits a clone of the options and writes it back on
 * save. The option can only be enabled when at least one venue server exists, so the page listens
 * for node added and removed events on the shared node collection manager and re-raises that
 * availability. On save, a change to the self-healing flag also asks the server helper to pick a
 * new marker for the servers, before the clone is handed to Declone. Dispose must be called to
 * detach the event handlers from the singleton.
 */
using System;
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace Venue.ViewModels
{
    [UseView("Venue.SelfHealingVenueOptionsView", true)]
    public class SelfHealingVenueOptionsViewModel : ViewAware, IVenueOptionsPage, ISelfHealingVenueOptionsViewModel
    {
        #region BackingFields
        private readonly ISelfHealingVenueOptions _selfHealingOriginal;
        private readonly ISelfHealingVenueOptions _selfHealingClone;
        #endregion

        public SelfHealingVenueOptionsViewModel(ISelfHealingVenueOptions selfHealing)
        {
            GuardClause.Confirm("SelfHealingVenueOptionsViewModel", selfHealing);
            _selfHealingOriginal = selfHealing;
            _selfHealingClone = _selfHealingOriginal.Clone() as ISelfHealingVenueOptions;

            // These handlers keep this instance referenced by the manager until Dispose removes
            // them.
            NodeCollectionManager.Instance.NodeAdded += CollectionChanged;
            NodeCollectionManager.Instance.NodeRemoved += CollectionChanged;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            NotifyOfPropertyChange(() => EnableSelfHealing);
        }

        #region ScreenProperties
        public bool CanEnableSelfHealingOption
        {
            // Evaluated on every read; CollectionChanged raises the notification that makes the
            // view read it again.
            get { return VenueServerHelper.Instance.AtLeastOneServerExists(); }
        }

        public string WarningText
        {
            get
            {
                return "Note : Self-Healing settings are enabled only when the venue has a server.";
            }
        }

        public bool EnableSelfHealing
        {
            get { return _selfHealingClone.EnableSelfHealing; }
            set
            {
                _selfHealingClone.EnableSelfHealing = value;
                NotifyOfPropertyChange(() => EnableSelfHealing);
            }
        }
        #endregion

        #region Public Methods
        public void SaveVenuePreferences()
        {
            // The comparison must run before Declone, while the original still holds the old flag.
            // A marker is picked only when the flag actually changed, for example from false to
            // true.
            if (!_selfHealingOriginal.EnableSelfHealing.Equals(_selfHealingClone.EnableSelfHealing))
            {
                VenueServerHelper.Instance.PickNewMarkerForServers("self healing enabled flag changed");
            }
            
            //update object with preferences collected in this page
            _selfHealingOriginal.Declone(_selfHealingClone);
        }

        public void Dispose()
        {
            NodeCollectionManager.Instance.NodeAdded -= CollectionChanged;
            NodeCollectionManager.Instance.NodeRemoved -= CollectionChanged;
        }

        /// <summary>
        /// The node argument is ignored, because any addition or removal may change whether a
        /// server exists.
        /// </summary>
        private void CollectionChanged(Node n)
        {
            NotifyOfPropertyChange(() => CanEnableSelfHealingOption);
        }

        #endregion
    }
}
