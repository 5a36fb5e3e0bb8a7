namespace Foundation.Interfaces
{
    public interface IDisplayEventLog
    {
        void Display(IWindowGovernor windowGovernor);
    }
}
