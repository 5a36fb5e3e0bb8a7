/*
 * Declares a menu item with a header, command and command parameter, plus a read-only WPF
 * ItemCollection for nested items.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Foundation.Interfaces
{
	public interface ICustomMenuItem : IMenuItem
	{
		object Header { get; set; }
		ICommand Command { get; set; }
		object CommandParameter { get; set; }
		ItemCollection Items { get; }
	}
}
