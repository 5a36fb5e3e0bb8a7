using System.Windows.Input;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// An entry of a context menu: its text, the command it runs (with its parameter) and the
    /// entries under it.
    /// </summary>
    public class MenuItemViewModel : PropertyChangedBase, IMenuItemViewModel
    {
        private readonly BindableCollection<IMenuItemViewModel> _items = new BindableCollection<IMenuItemViewModel>();
        private string _header;
        private ICommand _command;
        private object _commandParameter;

        public MenuItemViewModel(string header)
        {
            _header = header;
        }

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                NotifyOfPropertyChange(() => Header);
            }
        }

        public ICommand Command
        {
            get { return _command; }
            set
            {
                _command = value;
                NotifyOfPropertyChange(() => Command);
            }
        }

        public object CommandParameter
        {
            get { return _commandParameter; }
            set
            {
                _commandParameter = value;
                NotifyOfPropertyChange(() => CommandParameter);
            }
        }

        public BindableCollection<IMenuItemViewModel> Items
        {
            get { return _items; }
        }
    }

    /// <summary>
    /// The line between groups of context menu entries.
    /// </summary>
    public class SeparatorViewModel : MenuItemViewModel
    {
        public SeparatorViewModel()
            : base(string.Empty)
        {
        }
    }
}
