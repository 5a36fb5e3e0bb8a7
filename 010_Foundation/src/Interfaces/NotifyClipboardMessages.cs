namespace Foundation.Interfaces
{
    /// <summary>
    /// Published after a clipboard action, so that the clipboard commands are evaluated again.
    /// </summary>
    public class NotifyClipboardMessages
    {
    }
}
