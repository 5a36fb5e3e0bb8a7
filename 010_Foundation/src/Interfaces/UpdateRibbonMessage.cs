namespace Foundation.Interfaces
{
    /// <summary>
    /// Asks the ribbon to refresh one group.
    /// </summary>
    public class UpdateRibbonMessage
    {
        public UpdateRibbonMessage(RibbonGroups groupToUpdate)
        {
            GroupToUpdate = groupToUpdate;
        }

        public RibbonGroups GroupToUpdate { get; private set; }
    }
}
