/*
 * Checks a candidate string for a state variable, or returns a validated form of that string.
 */
namespace Foundation.Interfaces
{
    public interface IStateVariableStringValidator
    {
        string GetValidatedString(IDeviceStateVariable sv, string candidateValue);
        bool Validate(IDeviceStateVariable sv, string candidateValue);
    }
}
