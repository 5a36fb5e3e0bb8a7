namespace Foundation.Interfaces
{
    /// <summary>
    /// Removal goes through Remove rather than Dispose. The flag says whether the model goes too:
    /// pass false when the removal is driven by the model itself being removed, so it is not
    /// disposed twice.
    /// </summary>
    public interface IWiringObject : ISurfaceObject
    {
        /// <summary>
        /// Removes the instance of the control/viewmodel from the system. This is the public interface
        /// for removal, clients should not call Dispose() directly.  If you are removing the IWiringObject
        /// due to model removal, pass disposeModel as false, otherwise pass true.
        /// </summary>
        void Remove(bool disposeModel);
    }
}
