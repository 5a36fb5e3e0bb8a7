/*
 * Lists seven node operations, valued from AddNode (0) to Add_Slot_Icon (6).
 */
namespace Foundation.Interfaces.VELROVEL
{
    public enum VELROVELNodeOperation
    {
        AddNode,
        InjectEventAggregatorThenRole,
        RemoveIcon,
        RemoveSlot,
        Add,
        Association,
        Add_Slot_Icon,
    }
}
