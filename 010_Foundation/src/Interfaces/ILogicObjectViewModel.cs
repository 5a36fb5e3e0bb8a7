/*
 * View model for a wirable logic element that exposes its ILogicObject through a getter only.
 */
namespace Foundation.Interfaces
{
    public interface ILogicObjectViewModel : IWirableViewModel
    {
        ILogicObject LogicObject { get; }
    }
}
