namespace Foundation.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Device screens are stored under multi-keys, so FindScreen needs the complete key and partial
    /// keys go through FindAllScreensMatchingPartialKey.
    /// </summary>
    public interface IWpfDeviceScreenManager
    {
        /// <summary>
        /// Finds the screen or creates it, then shows it; FindOrCreateScreen does the same without
        /// showing it.
        /// </summary>
        IWindowViewModel FindOrCreateAndThenShowScreen(IVenueElementMultiKey key);
        IWindowViewModel FindOrCreateScreen(IVenueElementMultiKey key);
        IWindowViewModel FindScreen(IVenueElementMultiKey key);

        /// <summary>
        /// Use this method to find a collection of <see cref="IWindowViewModel"/> objects when you have a
        /// partial key.  For example, if you know only the <see cref="IHolderKey"/> and not the device's
        /// unique <see cref="IHolderKey"/> <see cref="IVenueElementKey"/>.  Because device screens are
        /// <see cref="IMultiKey"/>'s an exact match would be impossible to perform unless you had the complete
        /// <see cref="IMultiKey"/>.
        /// </summary>
        /// <returns>List of keys of <see cref="IWindowViewModel"/> objects which match the partial key supplied.</returns>
        List<IWindowViewModel> FindAllScreensMatchingPartialKey(IMultiKey key);

        /// <summary>
        /// Hiding keeps the screen so that a later find can return it; closing removes it.
        /// </summary>
        void HideScreen(IVenueElementMultiKey key);
        void CloseScreen(IVenueElementMultiKey key);

        /// <summary>
        /// These screens are looked up by screen mode, not by a venue key.
        /// </summary>
        IWindowViewModel FindOrCreateVELROVELScreen(ScreenMode mode);
        IWindowViewModel FindOrCreateThenShowVELROVELScreen(ScreenMode mode);
        void CloseAllVELROVELScreens();
    }
}
