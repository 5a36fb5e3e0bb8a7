namespace Foundation.Interfaces
{
    /// <summary>
    /// Marks a state variable that may not be put into a link.
    /// </summary>
    public interface IDontSupportLinking
    {
    }
}
