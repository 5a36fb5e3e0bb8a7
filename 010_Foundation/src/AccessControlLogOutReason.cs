/*
 * Reasons for an access-control log-out; only an expired timeout exists.
 */
namespace Foundation
{
    public enum AccessControlLogOutReason
    {
        TimeoutExpired,
    }
}
