/*
 * Associates modes with screens (IViewAware) or window remotes, singly or in arrays, and reports
 * through CurrentAssocations the objects tied to a set of modes. It carries default state and acts
 * as a dependency through its inherited interfaces.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation.Interfaces.Controls;

namespace Foundation.Interfaces
{
    public interface IModeToScreenAssociationCollection : IHaveDefaultState, IDependency
    {
        void AddAssociation(Enum mode, IViewAware screen);
        void AddAssociation(Enum[] mode, IViewAware screen);
        void AddAssociation(Enum[] mode, IWindowRemote remote);

        void AddAssociation(Enum[] mode, IViewAware[] screens);
        /// <summary>
        /// Returns a HashSet of Object because both screens and remotes can be associated, so
        /// entries may be of either kind.
        /// </summary>
        HashSet<Object> CurrentAssocations(Enum[] mode);

        void RemoveAssociation(Enum[] mode, IViewAware screen);
        void RemoveAssociation(Enum[] mode, IWindowRemote remote);
    }

}
