using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Connector lookup, with an optional filter.
    /// </summary>
    public interface IHaveConnectors
    {
        /// <summary>
        /// Gets all the connectors of an object.
        /// </summary>
        /// <param name="predicate">Predicate for the conditions of which connectors you want returned</param>
        /// <returns>Array of connectors</returns>
        IConnectorViewModel[] GetConnectors(Func<IConnectorViewModel, bool> predicate = null);
    }
}
