namespace Foundation.Interfaces
{
    public interface IRalrarexPresetKey
    {
        /// <summary>
        /// The key as the text saved in a venue file attribute.
        /// </summary>
        string ToXmlAttributeString();
    }
}
