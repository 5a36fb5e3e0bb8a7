/*
 * Message with an int command id and parameter text; ParseParameters returns a bool.
 */
namespace Foundation.Interfaces
{
    public interface ISAPIMsg
    {
        int CommandID { get; }

        string GetParams { get; }

        bool ParseParameters(string parameters);
    }
}
