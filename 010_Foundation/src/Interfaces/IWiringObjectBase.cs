namespace Foundation.Interfaces
{
    public interface IWiringObjectBase
    {
    }
}
