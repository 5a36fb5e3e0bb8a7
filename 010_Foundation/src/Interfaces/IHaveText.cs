/*
 * Exposes a single string Text property that can be read and written.
 */
namespace Foundation.Interfaces
{
    public interface IHaveText
    {
        string Text { get; set; }
    }
}
