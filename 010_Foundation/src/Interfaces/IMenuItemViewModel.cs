/*
 * Menu item with header text, a command, and child items of the same type, so menus can nest.
 */
namespace Foundation.Interfaces
{
    public interface IMenuItemViewModel
    {
        string Header { get; set; }
        System.Windows.Input.ICommand Command { get; set; }
        Caliburn.Micro.BindableCollection<IMenuItemViewModel> Items { get; }
    }
}
