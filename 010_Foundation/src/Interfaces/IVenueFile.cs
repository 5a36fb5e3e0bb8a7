namespace Foundation.Interfaces
{
    public interface IVenueFile
    {
        PMShell.IVenueFileIO FileIO { get; }
    }
}
