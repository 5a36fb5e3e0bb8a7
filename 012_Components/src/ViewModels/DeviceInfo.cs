/*
 * Pairs a storage node with a selection flag for binding. It raises a change notification each
 * time the flag is set, even when the value is unchanged.
 */
using System.ComponentModel;
using TELTANEX.VALRIBEX.Storage;

namespace Components.ViewModels
{
    public class DeviceInfo : INotifyPropertyChanged
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public Node Node { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
