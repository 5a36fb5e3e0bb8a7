namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A widget whose device addresses can be shifted, as when a control is pasted for another
    /// device.
    /// </summary>
    public interface IHProAddressBumpable
    {
        void BumpAddress(int bumpAmount, BumpType type);
    }
}
