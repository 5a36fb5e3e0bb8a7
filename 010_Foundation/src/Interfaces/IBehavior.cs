

/*
 * Marks an object by the BehaviorType it reports.
 */
namespace Foundation.Interfaces
{
    public interface IBehavior
    {
        
        BehaviorType BehaviorType { get; }
    }
}
