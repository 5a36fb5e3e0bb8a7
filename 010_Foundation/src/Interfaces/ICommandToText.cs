/*
 * Declares one method that renders a third-party SV command as a string.
 */
namespace Foundation.Interfaces
{
    public interface ICommandToText
    {
        string GetText(IThirdPartySVCommand command);
    }
}
