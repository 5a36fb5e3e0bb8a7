/*
 * Defines three venue explorer icon indices, numbered from one.
 */
using System.Windows;
using Caliburn.Micro;

namespace Explorer.ViewModels
{
    public enum VenueExplorerIcon
    {
        /// <summary>
        /// Explicit 1 gives ROOM_ICON_IDX 2 and ARRAY_ICON_IDX 3.
        /// </summary>
        RACK_ICON_IDX = 1,
        ROOM_ICON_IDX,
        ARRAY_ICON_IDX
    }
}
