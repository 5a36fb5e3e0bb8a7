namespace Foundation.Interfaces
{
    /// <summary>
    /// The linking data of a venue file older than version 16, held until it is applied or left.
    /// </summary>
    public class Pre16LegacyLoadLinkingDataPackage
    {
    }
}
