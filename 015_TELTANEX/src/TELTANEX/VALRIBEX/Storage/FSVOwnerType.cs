namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// What kind of element owns a function state variable, saved so its owner key can be read
    /// back with the right key factory.
    /// </summary>
    public enum FSVOwnerType
    {
        Node,
        ParameterPresetGroup,
    }
}
