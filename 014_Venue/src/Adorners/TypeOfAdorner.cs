namespace Venue.Adorners
{
    /// <summary>
    /// Where a rack insert marker is drawn on a slot: along its top or bottom edge, or over all of it.
    /// </summary>
    public enum TypeOfAdorner
    {
        Full,
        Top,
        Bottom
    }
}
