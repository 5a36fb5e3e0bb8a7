namespace Foundation.Interfaces
{
    /// <summary>
    /// An object that holds state variables (the object a control's state variable items attach to).
    /// </summary>
    public interface ISVParent : IHiQnetObject
    {
        bool ContainsSVID(ushort id);
    }
}
