namespace Foundation.Interfaces
{
    /// <summary>
    /// The key of a parameter preset or preset group. It is a venue element key, since a preset
    /// group owns function state variables by its key; being a preset key is what tells such an
    /// owner from a node.
    /// </summary>
    public class RalrarexPresetKey : VenueElementKey, IRalrarexPresetKey
    {
        public RalrarexPresetKey(string id)
            : base(id, VenueElementKeyType.NULL_KEY)
        {
        }
    }
}
