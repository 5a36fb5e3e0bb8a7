namespace Foundation.Interfaces
{
    public interface IIQMessagingSendMethods
    {
    }
}
