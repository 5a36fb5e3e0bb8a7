using System.IO;
using Foundation;
using Foundation.Interfaces;
using Ninject;
using Ninject.Parameters;

namespace ControlPanels.Factories
{
    /// <summary>
    /// Creates the custom panel designers of the galleries and the venue file reader through the
    /// container; the given panel kind, stream or handle picks the designer's constructor. No master
    /// panel designer class stands in the program, so the master panel members create nothing.
    /// </summary>
    public class PanelDesignerFactory : IPanelDesignerFactory
    {
        private readonly IKernel _kernel;

        public PanelDesignerFactory(IKernel kernel)
        {
            _kernel = kernel;
        }

        public IGalleryHandle CreateCustomPanelDesigner(CustomPanelTypes panelType)
        {
            return _kernel.Get<CustomPanelDesignerViewModel>(new ConstructorArgument("panelType", panelType));
        }

        public IGalleryHandle CreateCustomPanelDesigner(Stream panelStream)
        {
            return _kernel.Get<CustomPanelDesignerViewModel>(new ConstructorArgument("panelStream", panelStream));
        }

        public IGalleryHandle CreateCustomPanelDesigner(IGalleryHandle copy)
        {
            return _kernel.Get<CustomPanelDesignerViewModel>(new ConstructorArgument("handleCopy", copy));
        }

        public IGalleryHandle CreateDeviceCustomPanelDesigner(CustomPanelTypes panelType, IGalleryHandle galleryHandle)
        {
            return _kernel.Get<CustomPanelDesignerViewModel>(new ConstructorArgument("panelType", panelType),
                                                             new ConstructorArgument("galleryHandle", galleryHandle));
        }

        public IGalleryHandle CreateMasterPanelDesigner(Stream panelStream = null)
        {
            return null;
        }

        public IGalleryItemModel CreateMasterGalleryItemModel(IGalleryHandle handle, bool isChannelMaster, PanelGenus panelGenus)
        {
            return null;
        }

        public void Release(Caliburn.Micro.IScreen instance)
        {
            _kernel.Release(instance);
        }

        public void Release(IGalleryHandle instance)
        {
            _kernel.Release(instance);
        }

        public void Release(IGalleryItemModel instance)
        {
            _kernel.Release(instance);
        }
    }
}
