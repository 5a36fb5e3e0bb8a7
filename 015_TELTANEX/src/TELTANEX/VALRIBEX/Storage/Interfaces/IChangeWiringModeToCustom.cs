namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A rack whose output wiring becomes the custom mode once a bandpass is associated by hand.
    /// </summary>
    public interface IChangeWiringModeToCustom
    {
        void ChangeOutputWiringModeToCustom();
    }
}
