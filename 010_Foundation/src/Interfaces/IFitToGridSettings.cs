/*
 * Settings contract with a read-write fit-to-grid flag paired with a change event.
 */
namespace Foundation.Interfaces
{
    public interface IFitToGridSettings : IStreamXml, IHaveDefaultState, IDependency
    {
        event FitToGridChangedDelegate FitToGridChanged;
        bool FitToGrid { get; set; }
    }
}
