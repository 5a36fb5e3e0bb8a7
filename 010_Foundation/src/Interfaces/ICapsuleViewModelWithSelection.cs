namespace Foundation.Interfaces
{
    /// <summary>
    /// A capsule shown only while the object it surrounds is selected.
    /// </summary>
    public interface ICapsuleViewModelWithSelection : ICapsuleViewModel
    {
        bool IsVisible { get; }
    }
}
