namespace Foundation.Interfaces
{
    public interface IRoomSelectionAndHighlightingService
    {
    }
}
