/*
 * Initialize copies each house zone's first address from the rack information into four spinner
 * properties, and each setter also raises the change of its zone's end-address text, computed from
 * that start and the zone's amplifier count. UpdateRackInfo writes the spinner values back into
 * the same rack information object and closes the dialog. Initialize has to run before the dialog
 * is shown: it replaces the default information and marks the dialog cancelled until Update
 * succeeds.
 */
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Caliburn.Micro;
using PMComponents.Interfaces;
using PMComponents.Views;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// The dialog that asks for the first HiQnet address of the amplifiers of each house zone.
    /// Each zone's last address follows from its amplifier count. Closing the dialog any other
    /// way than by Update cancels it.
    /// </summary>
    public class AddressRacksViewModel : Screen, IAddressRacksViewModel
    {
        private IPMRackAddressInformation _rackInfo;
        private double _leftAddress;
        private double _centreAddress;
        private double _rightAddress;
        private double _noneAddress;

        public AddressRacksViewModel()
        {
            DisplayName = "Address Racks";
            // An empty default keeps the end-address getters from reading null before Initialize;
            // with every count at zero, each end address is the empty string.
            _rackInfo = new PMRackAddressInformation();
        }

        public IPMRackAddressInformation AssociatedRackAddressInfo
        {
            get { return _rackInfo; }
        }

        public bool IsOperationCanceled { get; private set; }

        public void Initialize(IPMRackAddressInformation rackInfo, List<ICircuitableContainerViewModel> viewModels)
        {
            _rackInfo = rackInfo ?? new PMRackAddressInformation();
            // Marked cancelled from the start, so any close reports a cancel; UpdateRackInfo is
            // the only place that clears the flag.
            IsOperationCanceled = true;
            LeftAddress = _rackInfo.HouseLeftAddress;
            CentreAddress = _rackInfo.HouseCentreAddress;
            RightAddress = _rackInfo.HouseRightAddress;
            NoneAddressSpinner = _rackInfo.HouseNoneAddress;
        }

        public double LeftAddress
        {
            get { return _leftAddress; }
            // The end address is derived from this start, so without this second notification its
            // label would keep showing the range for the previous start.
            set { _leftAddress = value; NotifyOfPropertyChange(() => LeftAddress); NotifyOfPropertyChange(() => LeftEndAddress); }
        }

        public double CentreAddress
        {
            get { return _centreAddress; }
            set { _centreAddress = value; NotifyOfPropertyChange(() => CentreAddress); NotifyOfPropertyChange(() => CentreEndAddress); }
        }

        public double RightAddress
        {
            get { return _rightAddress; }
            set { _rightAddress = value; NotifyOfPropertyChange(() => RightAddress); NotifyOfPropertyChange(() => RightEndAddress); }
        }

        public double NoneAddressSpinner
        {
            get { return _noneAddress; }
            set { _noneAddress = value; NotifyOfPropertyChange(() => NoneAddressSpinner); NotifyOfPropertyChange(() => NoneEndAddress); }
        }

        public string LeftEndAddress
        {
            // For example, a start of 10 with 3 left amplifiers gives "12", the third address in
            // 10, 11, 12.
            get { return EndAddress(_leftAddress, _rackInfo.HouseLeftAmplifiersCount); }
        }

        public string CentreEndAddress
        {
            get { return EndAddress(_centreAddress, _rackInfo.HouseCentreAmplifiersCount); }
        }

        public string RightEndAddress
        {
            get { return EndAddress(_rightAddress, _rackInfo.HouseRightAmplifiersCount); }
        }

        public string NoneEndAddress
        {
            get { return EndAddress(_noneAddress, _rackInfo.HouseNoneAmplifiersCount); }
        }

        public void UpdateRackInfo()
        {
            // The casts drop any fraction of the spinner value, so 10.7 is stored as 10, matching
            // the integer the end-address text already used.
            _rackInfo.HouseLeftAddress = (ushort)_leftAddress;
            _rackInfo.HouseCentreAddress = (ushort)_centreAddress;
            _rackInfo.HouseRightAddress = (ushort)_rightAddress;
            _rackInfo.HouseNoneAddress = (ushort)_noneAddress;
            _rackInfo.IsAddressSpecified = true;
            // Cleared before closing, so code reacting to the close already sees the dialog as
            // accepted.
            IsOperationCanceled = false;
            TryClose(true);
        }

        // The house left, centre and right spinners carry no convention name, so they are bound
        // here.
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            var racksView = view as AddressRacksView;
            if (racksView == null)
            {
                return;
            }
            racksView._leftAddressSpinner.SetBinding(RangeBase.ValueProperty, new Binding("LeftAddress") { Mode = BindingMode.TwoWay });
            racksView._centreAddressSpinner.SetBinding(RangeBase.ValueProperty, new Binding("CentreAddress") { Mode = BindingMode.TwoWay });
            racksView._rightAddressSpinner.SetBinding(RangeBase.ValueProperty, new Binding("RightAddress") { Mode = BindingMode.TwoWay });
        }

        // The last address of a zone with amplifiers; nothing for an empty zone.
        private static string EndAddress(double startAddress, int count)
        {
            // With one amplifier the start and end are the same, so a start of 5 gives "5"; a
            // negative count also yields empty text.
            return count > 0 ? ((int)startAddress + count - 1).ToString() : string.Empty;
        }
    }
}
