namespace Foundation
{
    /// <summary>
    /// The property of a ribbon tool that a RibbonComposition binds to its modes.
    /// </summary>
    public enum DependencyPropertyBindingType
    {
        IsChecked,
        IsEnabled,
        Visibility
    }
}
