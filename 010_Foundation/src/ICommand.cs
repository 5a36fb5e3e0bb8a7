namespace Foundation
{
    public interface ICommand
    {
    }
}
