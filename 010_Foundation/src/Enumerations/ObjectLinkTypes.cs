namespace Foundation.Enumerations
{
    /// <summary>
    /// Kinds of link made between whole objects rather than single state variables.
    /// </summary>
    public enum ObjectLinkTypes
    {
        ObjectExact,
    }
}
