using System.Drawing;
using System.Diagnostics.CodeAnalysis;


namespace Foundation.Interfaces
{
    /// <summary>
    /// Shared room color constants.
    /// </summary>
    public static class RoomColorSettingsConstants
    { 
        //the number of node error states that can be handled
        public const int NUMBER_OF_ERROR_STATES = 5;

        /// <summary>
        /// Alpha 160 of 255 draws the standard room as partly see-through mid grey.
        /// </summary>
        public static readonly Color STANDARD_ROOM_COLOR = Color.FromArgb(160, 128, 128, 128);

        /// <summary>
        /// Kept well above NUMBER_OF_ERROR_STATES so it can never be taken for a real error index;
        /// it is not readonly, so any code can change it.
        /// </summary>
        public static int NO_ERROR_STATE_INDEX = 100;
    }
}
