using PMComponents.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A venue that opens the line-array calculator on one column of a speaker array.
    /// </summary>
    public interface ISupportLAC
    {
        void LaunchLacInConfigureMode(ILACSpeaker lacArrayViewModel, int column);
        void LaunchLacInArrayShadingMode(ILACSpeaker lacArrayViewModel, int column);
    }
}
