/*
 * Contract for associating amplifiers with either the selected containers or a supplied container
 * list.
 */
using System.Collections.Generic;

namespace PMComponents.Interfaces
{
    public interface IAssociateAmpsUtility
    {
        void AssociateSelectedContainers();
        void AssociateContainers(List<ICircuitableContainerViewModel> containers);
    }
}
