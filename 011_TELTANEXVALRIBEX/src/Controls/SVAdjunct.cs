namespace TELTANEX.VALRIBEX.Controls
{
    using System.Drawing;

    /// <summary>
    /// What a multi-value fader keeps per parameter (in the item's Tag): its arrow colour, its
    /// own limits, the position drawn, and the position and unit value at the mouse press and
    /// during the drag.
    /// </summary>
    public class SVAdjunct
    {
        public Color col = Color.Empty;
        public string maxStr;
        public string minStr;
        public double pos;
        public double downPosition;
        public double excursePosition;
        public double downUnitValue;
        public double excurseUnitValue;
    }
}
