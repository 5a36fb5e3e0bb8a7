namespace Foundation.Interfaces
{
    /// <summary>
    /// Called with an object that the grim reaper is about to destroy.
    /// </summary>
    public delegate void FinalFarewell(object doomedObject);
}
