/*
 * Creates surface view models and helper elements from keys, models or host surfaces, and has
 * Release overloads for them. Create is overloaded by argument type, so the argument's static type
 * at compile time selects which element is built.
 */
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface ISurfaceFactory : IHaveDefaultState, IDependency
    {
        IWindowViewModel Create(IWireSurfaceScreenKey key);
        ISimpleObject Create(IResizableModel model, ISurface parent);
        ISearchElement Create(ISearch surface);
        IZoomElement Create(IZoomSupport surface);
        IResourceMeterViewModel Create(IResourceMeterSupport surface);
        IDanteMeterViewModel Create(IDanteMeterSupport surface);
        IAVBMeterViewModel Create(IAVBMeterSupport surface);
        IBrowser Create(IBrowser surface);
        IBuildingCanvasEditor Create(IBuildingCanvasViewModel surface);
        /// <summary>
        /// Builds a screen from a device-and-enum key, whereas Create builds one from a wire
        /// surface screen key.
        /// </summary>
        IWindowViewModel CreateScreenAssociatedWithDevice(IDeviceAndEnumKey key);
        IBuildingCanvasViewModel CreateBuildingCanvas(IBuildingMultiKey buildingKey);
        IBuildingCanvasViewModel FindOrCreateBuildingCanvas(IBuildingMultiKey buildingKey);

        /// <summary>
        /// Each Release overload is chosen by the static type of the instance passed in.
        /// </summary>
        void Release(IWindowViewModel instance);
        void Release(ISimpleObject viewModel);
        void Release(ISearchElement surface);
        void Release(IZoomElement surface);
        void Release(IResourceMeterViewModel resourceMeterViewModel);
        void Release(IPresetLoad surface);
        void Release(IDanteMeterViewModel danteMeterViewModel);
        void Release(IAVBMeterViewModel avbMeterViewModel);
        void Release(IBrowser BrowserBarViewModel);
        void Release(IBuildingCanvasEditor buildingCanvasEditor); 
    }
}
