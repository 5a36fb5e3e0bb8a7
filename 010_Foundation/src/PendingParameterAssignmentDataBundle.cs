namespace Foundation
{
    /// <summary>
    /// A parameter assignment of a control port that waits to be applied.
    /// </summary>
    public class PendingParameterAssignmentDataBundle
    {
    }
}
