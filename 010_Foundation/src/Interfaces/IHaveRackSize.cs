/*
 * Gives rack dimensions in rack units as a WPF Size value.
 */
using System.Windows;

namespace Foundation.Interfaces
{
    public interface IHaveRackSize
    {
        Size RackUnits { get; }
    }
}
