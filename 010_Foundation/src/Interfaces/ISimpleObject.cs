namespace Foundation.Interfaces
{
    public interface ISimpleObject
    {
        IResizableModel Model { get; }
    }
}
