namespace Foundation.Interfaces
{
    /// <summary>
    /// Marks the property descriptors of a Soundweb London object that carry the object's own
    /// settings (those its custom panel is updated with).
    /// </summary>
    public interface ILondonProperty
    {
    }
}
