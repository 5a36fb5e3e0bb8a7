namespace Foundation.Events
{
    /// <summary>
    /// Published when items on the wire surface have been moved.
    /// </summary>
    public class MovedMessage
    {
    }
}
