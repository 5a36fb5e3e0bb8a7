namespace Foundation.Interfaces
{
    /// <summary>
    /// A form host that checks access before it opens a device form.
    /// </summary>
    public interface IAdvancedHostForm
    {
        bool PreFormLaunchAccessCheck(INode node);
    }
}
