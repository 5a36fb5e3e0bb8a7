namespace Foundation
{
    /// <summary>
    /// Published when a wire has been changed by hand.
    /// </summary>
    public class ManualWireChangedMessage
    {
    }
}
