using Foundation;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Closely associated with IDependency, which allows any object that implements it to be
    /// globally invalidated, IHaveDefaultState allows the user to select that an object should revert to its
    /// state at InitializeComponent, (aka the default state) which is tested by subclassing
    /// IDependency's ClassInvalidatesTo collection.
    /// </summary>
    public interface IHaveDefaultState : IDependency
    {
        /// <summary>
        /// Restores the state the object had at initialisation.
        /// </summary>
        void RevertToDefault();
    }
}
