namespace Foundation.Interfaces
{
    public interface IMenuItemViewModel
    {
    }
}
