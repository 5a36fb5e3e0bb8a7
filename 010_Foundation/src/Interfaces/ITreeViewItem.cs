namespace Foundation.Interfaces
{
    public interface ITreeViewItem
    {
    }
}
