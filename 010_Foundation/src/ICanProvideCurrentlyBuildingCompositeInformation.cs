namespace Foundation
{
    public interface ICanProvideCurrentlyBuildingCompositeInformation
    {
        /// <summary>
        /// The composite now collecting commands, or null when none is open.
        /// </summary>
        IComposite CurrentComposite { get; }
    }
}
