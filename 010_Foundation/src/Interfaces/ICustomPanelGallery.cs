/*
 * Declares the custom panel gallery: a bindable collection of panel items, new panels made by
 * type, and panels added from a gallery handle with an optional key, a default-creation flag and
 * an access-permission flag. Panels can be cleared, exported by FormId, or imported from an
 * optional file name.
 */
using System.Windows;
using Caliburn.Micro;
using Utilities;

namespace Foundation.Interfaces
{
	public interface ICustomPanelGallery : IDependency, IHaveDefaultState, IGalleryEvent
	{
		void NewCustomPanel(CustomPanelTypes type);
		void AddCustomPanel(IGalleryHandle handle, string key = null, bool isDefaultCreation = false,
                            bool grantCurrentUserAccessPermissions = false);
		BindableCollection<IGalleryItemModel> Panels { get; }
	    void ClearAllPanels();
	    void ExportPanel(FormId formId);
		void Import(string panelFileName = null);
	}
}
