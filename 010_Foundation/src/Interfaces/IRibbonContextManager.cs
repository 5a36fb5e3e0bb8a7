/*
 * Adjusts the ribbon by adding controls with their IRibbonItemModel, binding IsChecked to a data
 * context and handling workspace changes.
 */
using System.Windows.Controls;

namespace Foundation.Interfaces
{
	/// <summary>
	/// Modifies Ribbon.
	/// </summary>
	public interface IRibbonContextManager
	{
		void AddControl(Control control, IRibbonItemModel model);
		void Handle(WorkspaceChangedMessage message);
		void SetIsCheckedBinding(IRibbonItemModel item, Control control, object dataContext);
	}
}
