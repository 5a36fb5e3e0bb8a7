namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A container built from a rack template.
    /// </summary>
    public interface IHaveRackTemplate
    {
        IRackTemplate Template { get; }
    }
}
