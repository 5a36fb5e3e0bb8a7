namespace PMComponents
{
    /// <summary>
    /// A selectable item that, in some modes, is selected together with others.
    /// </summary>
    public interface ISometimesRequireMultiSelect
    {
    }
}
