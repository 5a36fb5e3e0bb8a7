using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A named pin on a wirable object that holds its set of connections.
    /// </summary>
    public interface IConnector : ILinqXml
    {
    	string Name { get; set; } // friendly name for user visible pins
    	
    	IWirableObject Parent { get; }
    	
        ConnectorDirection Direction { get; }
        					 								
    	/// <summary>
    	/// Being a set stops the same connection being added twice.
    	/// </summary>
    	HashSet<IConnection> Connections { get; set; }
        											  
        // used to give the compiler custom info for complicated pin types
        object CompilerTag { get; }
        // lets the compiler know which compilers know about which connectors so they can easily cast to the correct interface without if-then-else on name
        ConnectorTypes ConnectorType { get; }
        // used for compatability checking
        SourceTypes SupportedSourceTypes { get; }
        // index of my spot in my wiredock collections of pins.
        int ConnectorIndex { get; }
    }
}
