using System;
using Foundation.Interfaces;

namespace Storage.Explorer
{
    /// <summary>
    /// The explorer item of a state variable or object attached to a link; ModelKey names the
    /// attached thing.
    /// </summary>
    public interface IHiQnetLinkAttachedHiQnetThingExplorerItem : IVenueExplorerItem, IDontKeyOffMyModelExplorerItem, IDisposable
    {
    }
}
