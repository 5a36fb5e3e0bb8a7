/*
 * Declares the grouping toolbox contract. It is a Caliburn.Micro screen and dockable window that
 * raises ButtonPressedEvent. It exposes operations on keys, affected and validated user groups,
 * array configuration backup and restore, and tree setup. The contract itself fixes no call order,
 * so how these methods interact is up to each implementation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Caliburn.Micro;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;

namespace Foundation.Interfaces.PMComponents
{
    /// <summary>
    /// Manages the grouping selector
    /// </summary>
    public interface IGroupingToolboxViewModel :
        IViewAware,
        IHaveCustomVisibilityConditions,
        IWindowViewModel,
        IHaveDockingPrecedence,
        IScreen,
        IHaveDisplayName,
        IActivate,
        IDeactivate,
        IGuardClose,
        IClose,
        INotifyPropertyChangedEx,
        INotifyPropertyChanged
    {
        event EventHandler ButtonPressedEvent;
        void PurgeKey(IVenueElementKey key);
        void ClearAffectedUserGroups(List<IBandpass> bandpasses);
        void ValidateUserGroups();
        void ArrayConfigurationBackup();
        void ArrayConfigurationRestore();
        void InitializeTree();

        #region Protection from user actions

        /// <summary>
        /// Only the collection is required, because needsInit, isDeletion and isArrayConfiguration
        /// all default to false when omitted. What the bool result means is left to the
        /// implementation.
        /// </summary>
        bool VerifyDataDeletion(CircuitableGriddedNodeCollection cgnc
            , bool needsInit = false
            , bool isDeletion = false
            , bool isArrayConfiguration = false);

        #endregion
    }
}
