namespace Foundation.Interfaces
{
    using Infragistics.Windows.DockManager;
    using System.Collections.Generic;

    /// <summary>
    /// Locates, shows, hides and closes the docking panes that host window view models. The Find
    /// methods match panes by view model, and the context can tell apart panes that the view model
    /// alone does not.
    /// </summary>
    public interface IWindowGovernor
    {
        /// <summary>
        /// The context narrows the search when several panes could host the same view model.
        /// </summary>
        IMobilePane Find(IWindowViewModel viewModel, 
            object context = null);

        /// <summary>
        /// Returns the first pane whose view model satisfies the criteria.
        /// </summary>
        IMobilePane FindFirst(System.Predicate<IWindowViewModel> viewModelCriteria);

        /// <summary>
        /// The result is a set, so each pane appears once even if it matches for more than one
        /// reason.
        /// </summary>
        HashSet<IMobilePane> FindAll(System.Predicate<IWindowViewModel> viewModelCriteria);

        /// <summary>
        /// Returns a set of the matching view models themselves, without their panes.
        /// </summary>
        HashSet<IWindowViewModel> FindAllWindowViewModels(System.Predicate<IWindowViewModel> viewModelCriteria);

        /// <summary>
        /// Like FindFirst, but returns the view model instead of its pane.
        /// </summary>
        IWindowViewModel FindFirstWindowViewModel(System.Predicate<IWindowViewModel> condition);

        /// <summary>
        /// Returns the items that are currently selected across all docked panes.
        /// </summary>
        HashSet<object> FindAllCurrentlySelectedDockedItems();

        /// <summary>
        /// Brings the given pane to the front of the tab group that holds it.
        /// </summary>
        void SelectPaneInParentTab(object pane);

        /// <summary>
        /// Finds the first occurrence of a new <see cref="IWindowGovernor"/> that can host the requested <see cref="IWindowViewModel"/> type
        /// by creating one if one does not exist.
        /// </summary>
        /// <typeparam name="T">The type of <see cref="IWindowViewModel"/> being searched for.</typeparam>
        /// <returns><see cref="IMobilePane"/> containing the requested <see cref="IWindowViewModel"/> or null.</returns>
        IMobilePane Find<T>();

        /// <summary>
        /// Sets focus to a dock window
        /// </summary>
        /// <remarks>This method is pretty much "private" and is not exposed through the Remote for
        /// outside use yet.</remarks>
        void Show(IWindowViewModel viewModel,
            DockManagerSettings overrideSettings = null,
            object context = null);

        /// <summary>
        /// Finds or creates a <see cref="IMobilePane" />that wraps a <see cref="IWindowViewModel"/> and then displays it as a Modal dialog box.
        /// </summary>
        /// <param name="rootModel">The <see cref="IWindowViewModel"/> being hosted.</param>
        /// <param name="context">An optional context for the operation.</param>
        /// <param name="settings">Optional list of settings (see <see cref="DialogSingletonManager"/> for their definitions).</param>
        /// <returns>Boolean to signal whether the dialog was accepted (true) or canceled (false).</returns>
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        /// <summary>
        /// Finds a <see cref="IMobilePane" />that wraps a <see cref="IWindowViewModel"/> and then hides it.
        /// </summary>
        /// <param name="viewModel">The IWindowViewModel to find</param>
        /// <param name="context">An optional context.  Used for qualifying which <see cref="IMobilePane"/> to choose if the type
        /// and instance of the view model are not enough to find one.</param>
        void Hide(IWindowViewModel viewModel,
            object context = null);

        /// <summary>
        /// Finds a <see cref="IMobilePane" />that wraps a <see cref="IWindowViewModel"/> and then closes it.
        /// </summary>
        /// <param name="viewModel">The IWindowViewModel to find</param>
        /// <param name="context">An optional context.  Used for qualifying which <see cref="IMobilePane"/> to choose if the type
        /// and instance of the view model are not enough to find one.</param>
        void Close(IWindowViewModel viewModel,
            object context = null);

        #region Panel Order Helpers

        /// <summary>
        /// Method used to get the IWindowViewModel panes in their visible order.
        /// </summary>
        /// <param name="paneNavigationOrder">The navigation order used to arrange the panes.</param>
        /// <returns>The IWindowViewModel panes in their visible order.</returns>
        IEnumerable<ContentPane> GetPanesInVisisbleOrder(PaneNavigationOrder paneNavigationOrder);

        #endregion
    }
}
