using TELTANEX.VALRIBEX.Storage;

namespace PMComponents
{
    /// <summary>
    /// A device node that measures the load impedance on its output channels.
    /// </summary>
    public interface IDoImpedance
    {
        StateVariable GetImpedance(int channelNumber);
    }
}
