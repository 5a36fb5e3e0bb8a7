namespace Foundation.Interfaces
{
    /// <summary>
    /// This interface provides a contract for situations where an item may want to be seen as 
    /// having a string; such as in a messagebox confirmation.
    /// </summary>
    public interface IHaveContentString
    {
        /// <summary>
        /// Text used when the item is shown as a string, such as in a confirmation box.
        /// </summary>
        string ContentString { get; }
    }
}
