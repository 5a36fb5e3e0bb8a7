/*
 * Audio surface view model that tracks whether recompilation is needed and manages dynamic wire
 * meters: showing one for a wire at a mouse point, disposing them by wire key or all at once, and
 * listing those under the mouse. It also checks class IDs for sub-configurations.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IAudioSurfaceViewModel : ISoundwebLondonSurfaceViewModel, IWireSurfaceViewModel
    {
        bool NeedsRecompile { get; set; }

        void ConfigHasChanged();

        bool CanDisplayWireMeter { get; }
        void DisplayWireMeter(IWireViewModel wireViewModel, System.Windows.Point mousePosition);
        void DisposeDynamicMeter(IVenueElementKey wireKey, bool disposeAll = false);
        List<IQSurfaceDynamicMeterViewModel> DynamicMetersUnderMouse { get; set; }
       
        bool CanObjectIDBeAddedToSubConfiguration(uint classID);
        void AddModelToPinnedModelList(IQSurfaceDynamicMeterModel wireKey);
    }
}
