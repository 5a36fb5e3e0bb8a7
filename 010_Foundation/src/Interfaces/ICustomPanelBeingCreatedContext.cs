namespace Foundation.Interfaces
{
    /// <summary>
    /// Declared while a custom control panel is being created.
    /// </summary>
    public interface ICustomPanelBeingCreatedContext : IGlobalContext
    {
    }

    public class CustomPanelBeingCreatedContext : ICustomPanelBeingCreatedContext
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
