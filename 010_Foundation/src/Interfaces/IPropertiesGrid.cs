using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
	/// <summary>
	/// The property grid window; it follows selection, workspace, mode and session messages so it
	/// always shows the current selection.
	/// </summary>
	public interface IPropertiesGrid :
		IHaveDefaultState,
		IDependency,
		IWindowViewModel,
		IHandle<SelectionEvent>,
		IHandle<WorkspaceChangedMessage>,
		IHandleModeChanged<IModeEnteredMessage>,
		IHandle<ISessionChangedMessage>
	{
		object SelectedObject { get; set; }

		/// <summary>
		/// Used when several objects are selected at once; SelectedObject holds a single one.
		/// </summary>
		object[] SelectedObjects { get; set; }

		/// <summary>
		/// Rebuilds the whole grid, while RefreshProperties only refreshes the given target.
		/// </summary>
		void RefreshGrid();

		void RefreshProperties(object target);

		/// <summary>
		/// This method will only refresh if the property value changed since the last refresh.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="propName"></param>
		void RefreshProperty(object target, string propName);
	}
}
