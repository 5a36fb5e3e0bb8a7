/*
 * Exposes a settable observable collection of Caliburn.Micro screens, with the namespace aliased
 * as L.
 */
using L = Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IHaveItems
    {
        L.IObservableCollection<L.IScreen> Items { get; set; }
    }
}
