namespace Foundation
{
    public interface IComposite
    {
    }
}
