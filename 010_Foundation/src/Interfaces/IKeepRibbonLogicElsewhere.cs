namespace Foundation.Interfaces
{
    /// <summary>
    /// A view whose ribbon logic lives in another instance.
    /// </summary>
    public interface IKeepRibbonLogicElsewhere
    {
        object InstanceWithMyRibbonLogic { get; set; }
    }
}
