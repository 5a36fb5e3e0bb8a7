namespace TELTANEX.VALRIBEX.Controls
{
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// A widget bound to state variables: the panel form attaches it after loading, detaches it
    /// before it goes, and hands its bindings on when a control is copied.
    /// </summary>
    public interface IHProSVControl : ILiveControl
    {
        StateVariableItem[] StateVariableItems { get; }
        StateVariable GetPrimarySV();
        void Attach();
        void Attach(StateVariableItem[] svs);
        void Attach(Object obj);
        void Detach();
    }
}
