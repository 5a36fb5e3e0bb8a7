namespace Foundation
{
    public interface IHiQnetObject
    {
    }
}
