namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A container placed on one side of the house, the side its amplifier rack is matched by.
    /// </summary>
    public interface IHaveAssociatedRackOrientation
    {
        HouseOrientation AssociatedRackOrientation { get; }
    }
}
