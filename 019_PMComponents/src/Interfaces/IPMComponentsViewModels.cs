using Caliburn.Micro;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace PMComponents.Interfaces
{
    // The device toolboxes and panels the shell associates with its modes.
    public interface IAddAmplifiers : IViewAware
    {
    }

    public interface IAddArrayTemplatesViewModel : IViewAware
    {
    }

    public interface IGroupArrayTaperingViewModel : IViewAware, Foundation.Interfaces.IWindowViewModel
    {
    }

    public interface ISignalGeneratorViewModel
    {
    }

    /// <summary>
    /// A panel that docks into the shell's windows.
    /// </summary>
    public interface IPluggableWindowViewModel : Foundation.Interfaces.IWindowViewModel
    {
    }

    public interface IDPDAEductionDialog
    {
    }

    public interface IVenueViewPresenter
    {
    }

    public interface IHaveRackRegions
    {
    }

    /// <summary>
    /// A container whose speakers can be shown turned on their side.
    /// </summary>
    public interface IIsRotated
    {
        bool IsRotated { get; }
    }

    public interface IDistributedFillViewModel : IIsRotated
    {
    }

    /// <summary>
    /// A speaker array whose columns the line-array calculator configures.
    /// </summary>
    public interface ILACSpeaker
    {
        IConfigByLAC GetLacColumnHelper(int column);
    }
}
