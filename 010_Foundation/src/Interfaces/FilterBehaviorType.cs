namespace Foundation.Interfaces
{
    public enum FilterBehaviorType
    {
        Combinable,
    }
}
