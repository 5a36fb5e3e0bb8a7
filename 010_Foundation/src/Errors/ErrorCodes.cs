namespace Foundation.Errors
{
    /// <summary>
    /// Codes the event log records; the system's own entries use the system base, which stands
    /// where a device address would.
    /// </summary>
    public static class ErrorCodes
    {
        public const ushort ERR_BASE_SYSTEM = 0;
    }
}
