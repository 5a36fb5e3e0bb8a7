namespace Foundation.Interfaces
{
    /// <summary>
    /// Each value is the BehaviorType of the behavior it selects.
    /// </summary>
    public enum ExplorerDisplayNameBehaviorType
    {
        Emblem = BehaviorType.DisplayModelName,
    }
}
