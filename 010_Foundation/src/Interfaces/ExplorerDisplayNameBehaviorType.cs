namespace Foundation.Interfaces
{
    public enum ExplorerDisplayNameBehaviorType
    {
        Emblem,
    }
}
