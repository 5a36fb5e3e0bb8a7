using System;
using Foundation;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface for giving something an opinion on where in the nav stack it
    /// wants to live, as well as a way for it to specify the venueelementkeys of 
    /// the state variables that it is intended to explore, so when the user clicks
    /// on one of them, we can find the dock with that key that prefers to explore
    /// those state variables and give it to them.
    /// </summary>
    public interface IHaveDockingPrecedence
    {
        /// <summary>
        /// Order NavViews need to be activated, this drived from the DefaultActivationDocumentOrder
        /// Enum.
        /// </summary>
        DocumentOrderOptions DockOrder { get; }

        /// <summary>
        /// If two widgets have the same dockOrder, the ReplaceSame property tells the Kernel
        /// whether to replace the current widget with the new one being activated, or just to 
        /// leave it opened as well. This was implemented to allow for closely related documents
        /// to take turns opening and closing instead of just constantly stacking. For example,
        /// in cases of Media Player, Fader Panel, And Matrix Select, in Tour Manager Mode. At most,
        /// two of them will be shown at the same time, while the most recently added one replaces no more
        /// than one of the other ones which is also open at the same time.
        /// </summary>
        bool ReplacesViewsOfSameOrder { get; }

        /// <summary>
        /// Means I'll be shown if the user clicks on the StateVariable, (as +/-)'s or geometrical
        /// boxes whose AssociatedElementKey matches this.
        /// </summary>
        IVenueElementKey AssociatedElementKey { get; }
    }
}
