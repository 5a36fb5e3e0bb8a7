/*
 * Amplification progress and outcome states; Normal aliases NonAmplified, so the two compare
 * equal.
 */
namespace Foundation.Events
{
    public enum AmplificationState
    {
        Completed,
        StateChanged,
        Started,
        Prepare,
        Amplified,
        NonAmplified,
        Success,
        Failure,
        Normal = NonAmplified,
    }
}
