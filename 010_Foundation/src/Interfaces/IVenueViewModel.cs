using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IVenueViewModel
    {
        void RemoveElements(List<IVenueObject> items);
    }
}
