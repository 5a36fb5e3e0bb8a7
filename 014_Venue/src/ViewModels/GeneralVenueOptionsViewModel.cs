/*
 * Options page for the general venue fit-to-grid setting. The constructor checks the options
 * object with GuardClause and clones it. The checkbox property edits only the clone, and the
 * original is not written until SaveVenuePreferences passes the clone to Declone on it.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace Venue.ViewModels
{
    public class GeneralVenueOptionsViewModel : ViewAware, IVenueOptionsPage, IGeneralVenueOptionsViewModel
    {
        #region BackingFields
        private readonly IGeneralVenueOptions _generalVenueOptionsOriginal;
        private readonly IGeneralVenueOptions _generalVenueOptionsClone;
        #endregion


        public GeneralVenueOptionsViewModel(IGeneralVenueOptions generalVenueOptions)
        {
            GuardClause.Confirm("GeneralVenueOptionsViewModel", generalVenueOptions);
            _generalVenueOptionsOriginal = generalVenueOptions;
            _generalVenueOptionsClone = generalVenueOptions.Clone() as IGeneralVenueOptions;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Raised once the view is loaded so that it picks up the clone's current value.
            NotifyOfPropertyChange(() => EnableFitToGrid);
        }

        #region ScreenProperties

        public bool EnableFitToGrid
        {
            get { return _generalVenueOptionsClone.FitToGrid; }
            set
            {
                _generalVenueOptionsClone.FitToGrid = value;
                NotifyOfPropertyChange(() => EnableFitToGrid);
            }
        }

        #endregion

        #region Public Methods

        public void SaveVenuePreferences()
        {
            //update object with preferences collected in this page
            _generalVenueOptionsOriginal.Declone(_generalVenueOptionsClone);
        }

        /// <summary>
        /// This page holds no event subscriptions, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }

}
