/*
 * View model for a print screen whose single flag, IsDeviceListEnabled, raises change notification
 * when set so that bound controls update.
 */
using System.Linq.Expressions;
using Caliburn.Micro;

namespace Venue.ViewModels
{
    public class PrintViewModel : Screen
    { 
        bool _isDeviceListEnabled;

        public PrintViewModel()
        {
            DisplayName = "Print";
        }

        public bool IsDeviceListEnabled
        {
            get
            {
                return _isDeviceListEnabled;
            }

            set
            {
                _isDeviceListEnabled = value;
                NotifyOfPropertyChange(() => IsDeviceListEnabled);
            }
        }
    }
}
