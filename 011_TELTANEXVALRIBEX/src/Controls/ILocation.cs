namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>An element placed at a point of type T.</summary>
    public interface ILocation<T>
    {
        T Location { get; set; }
    }
}
