namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A container whose circuits are rebuilt after its devices change, and whose bandpass
    /// pairings are then made again from what was copied before.
    /// </summary>
    public interface IInitializeCircuitAssociations
    {
        void ReInitializeCircuiting();
        void ReInitializeBandpassAssociations();
    }
}
