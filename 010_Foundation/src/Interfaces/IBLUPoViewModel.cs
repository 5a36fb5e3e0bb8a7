/*
 * Cloneable BLU PO view model that reports IsInput and deletes a given cloned PO.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IBLUPoViewModel : ICloneable, IDeclone, ICareAboutArrowClicks, IWirableObjectWithChannelButton
    {
        void DeleteClonedPO(IWirableObject clonedPo);

        bool IsInput { get; }
    }
}
