namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Which part of a pasted control's state variable addresses a duplicate moves on: the
    /// device, the object within it, or the parameter id.
    /// </summary>
    public enum BumpType
    {
        None,
        Node,
        Object,
        Param,
    }
}
