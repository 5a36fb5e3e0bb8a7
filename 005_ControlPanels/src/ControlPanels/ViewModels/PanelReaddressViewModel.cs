/*
 * Backs a readdress-controls wizard dialog that steps through candidates via an embedded candidate
 * control view model. When subconfiguration assignments exist, the dialog starts at index -1, a
 * type-selection step. From there, Next swaps in the control for the chosen type at index 0.
 * Previous, Next and Finish gate on the control's index against its total, and each move re-raises
 * the Can bindings. WasCancelled records whether Finish closed the dialog.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using TELTANEX.VALRIBEX.Controls;
using Infragistics.Windows.DockManager;

namespace ControlPanels.ViewModels
{
    [UseView("ControlPanels.Views.PanelReaddressView", true)]
    public class PanelReaddressViewModel : Screen, IWindowViewModel, IHaveDockingPrecedence
    {
        private bool _wasCancelled;
        TELTANEX.VALRIBEX.Components.PanelReaddressWizard _wizard;
        AbstractReaddressCandidateControlViewModel _candidateControl;
        bool _canDoNonDeviceReaddress;
        ReaddressType _currentReaddressType;

        public PanelReaddressViewModel(TELTANEX.VALRIBEX.Components.PanelReaddressWizard wizard)
        {
            _wizard = wizard;
            // Only subconfiguration assignments enable the -1 type-selection step. Device is the
            // default type whenever any device assignments exist.
            _canDoNonDeviceReaddress = !(_wizard.SubconfigAssignmentCount == 0);

            if (_wizard.DeviceAssignmentCount > 0)
                CurrentReaddressType = ReaddressType.Device;
            else
                CurrentReaddressType = ReaddressType.Subconfig;

            // Stays true until Finish, so any other close reports a cancel.
            WasCancelled = true;
            var startingCandidateIndex = (_canDoNonDeviceReaddress) ? -1 : 0;

            // A node candidate control is created even when the type defaults to subconfiguration.
            // TryChangeReaddressType can replace it on the first Next.
            ReaddressCandidateControl = new NodeReaddressCandidateControlViewModel(wizard, startingCandidateIndex);

            Initialize();
        }

        private void Initialize()
        {
            DisplayName = "Readdress Controls";
        }

        private void NotifyAllCans()
        {
            NotifyOfPropertyChange(() => CanNext);
            NotifyOfPropertyChange(() => CanPrevious);
            NotifyOfPropertyChange(() => CanFinish);
            NotifyOfPropertyChange(() => ShowTypeSelection);
            ReaddressCandidateControl.NotifyAllBindings();
        }

        /// <summary>
        /// Swaps the control only at the type-selection step (index below 0), and only when the
        /// selected type differs from the current control's type. The new control starts at 0.
        /// Returning false makes NextClicked advance the existing control instead.
        /// </summary>
        private bool TryChangeReaddressType()
        {
            if(_canDoNonDeviceReaddress && ReaddressCandidateControl.CurrentCandidateIndex < 0 && ReaddressCandidateControl.ReaddressType != CurrentReaddressType)
            {
                if(CurrentReaddressType == ReaddressType.Device)
                {
                    ReaddressCandidateControl = new NodeReaddressCandidateControlViewModel(_wizard, 0);
                }
                else
                {
                    ReaddressCandidateControl = new SubconfigReaddressCandidateControlViewModel(_wizard, 0);
                }

                return true;
            }

            return false;
        }

        public System.Windows.Media.Brush BackgroundColor { get { return Utilities.CustomBrushes.DarkBackground; } }

        public bool CanDeviceReaddress { get { return _wizard.DeviceAssignmentCount > 0; } }

        public ReaddressType CurrentReaddressType
        {
            get
            {
                return _currentReaddressType;
            }
            set
            {
                _currentReaddressType = value;
                NotifyOfPropertyChange(() => CurrentReaddressType);
            }
        }

        public AbstractReaddressCandidateControlViewModel ReaddressCandidateControl
        {
            get
            {
                return _candidateControl;
            }
            private set
            {
                _candidateControl = value;
                NotifyOfPropertyChange(() => ReaddressCandidateControl);
            }
        }

        public bool ShowTypeSelection { get { return _candidateControl.CurrentCandidateIndex == -1; } }
        #region Commands

        public void CancelClicked()
        {
            WasCancelled = true;
            TryClose();
        }

        public void FinishClicked()
        {
            WasCancelled = false;
            TryClose();
        }

        /// <summary>
        /// Enabled only when the index equals TotalCandidateCount, where CanNext turns false. For
        /// example, with 3 candidates, Next is enabled at 0, 1 and 2, and Finish at 3.
        /// </summary>
        public bool CanFinish { get { return ReaddressCandidateControl.CurrentCandidateIndex == ReaddressCandidateControl.TotalCandidateCount; } }

        public void PreviousClicked()
        {
            ReaddressCandidateControl.DoPreviousAction();
            NotifyAllCans();
        }

        /// <summary>
        /// The lowest index is -1 when type selection exists and 0 otherwise, so Previous stops
        /// there.
        /// </summary>
        public bool CanPrevious { get { return ReaddressCandidateControl.CurrentCandidateIndex > ((_canDoNonDeviceReaddress) ? -1 : 0); } }

        public void NextClicked()
        {
            if(!TryChangeReaddressType())
                ReaddressCandidateControl.DoNextAction();
            NotifyAllCans();
        }

        public bool CanNext { get { return ReaddressCandidateControl.CurrentCandidateIndex < ReaddressCandidateControl.TotalCandidateCount; } }

        public void HelpClicked()
        {
            // Show the help for this page
            System.Windows.Forms.Help.ShowHelp(null, Utilities.TeltaNexApplication.HelpNameSpace, "/Custom_Panel_Designer_Ribbon.htm#Readdress_Controls");
        }

        #endregion
        public bool WasCancelled
        {
            get 
            { 
                return this._wasCancelled; 
            }
            private set
            {
                this._wasCancelled = value;
            }
        }

        public IWindowRemote Remote
        {
            get { return null; }
        }

        public DockManagerSettings DefaultDisplaySettings
        {
            get { return new DockManagerSettings(true, PaneLocation.Floating, false, false, false, true); }
        }

        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.Left; }
        }

        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }

        public IVenueElementKey AssociatedElementKey
        {
            get { return null; }
        }

        /// <summary>
        /// Window options for showing this view model as a dialog: no resizing, and an icon loaded
        /// from a pack URI resource.
        /// </summary>
        public static Dictionary<string, object> DialogOptions()
        {
            var dictionary = new Dictionary<string, object>();

            dictionary.Add("ResizeMode", ResizeMode.NoResize);

            const string uriFormat = "pack://application:,,,/{0};component/Resources/BrandIcons/VALRIBEX 16.png";
            string uri = string.Format(uriFormat, "PMShell");
            BitmapImage icon = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
            dictionary.Add("Icon", icon);

            return dictionary;
        }

        /// <summary>
        /// Dispose runs before the base close, whether or not the close goes ahead.
        /// </summary>
        public override void TryClose()
        {
            Dispose();
            base.TryClose();
        }
        
        public void Dispose()
        {

        }
    }
}
