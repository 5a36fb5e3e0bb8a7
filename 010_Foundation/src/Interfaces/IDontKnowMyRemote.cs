namespace Foundation.Interfaces
{
    /// <summary>
    /// A view model that is told which object drives it from outside.
    /// </summary>
    public interface IDontKnowMyRemote
    {
        void SetRemote(object remote);
    }
}
