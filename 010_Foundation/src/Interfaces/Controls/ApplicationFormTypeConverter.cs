using System;
using System.Windows.Forms;

namespace Foundation.Interfaces.Controls
{
    /// <summary>
    /// Defines the search results changed handler.
    /// </summary>
    /// <param name="whichResults">The which results.</param>
    public delegate void SearchResultChangedHandler(WhichSearchResultChanged whichResults);

    /// <summary>
    /// Record the result of a search.  Includes both a search match type as well as the source
    /// of the match.
    /// </summary>
    [Flags]
    public enum EMatchType : ushort
    {
        // can match nothing, this is used when the search engine produces no hits at all of any type.
        MatchNone = 0,
        /// <summary>
        /// The match result is a Node.
        /// </summary>
        MatchHQ = 1,
        /// <summary>
        /// The match result is a Device.
        /// </summary>
        MatchVD = 2,
        /// <summary>
        /// The match result is an Object Type 1.
        /// </summary>
        MatchObjLvl1 = 4,
        /// <summary>
        /// The match result is an Object Type 2.
        /// </summary>
        MatchObjLvl2 = 8,
        /// <summary>
        /// The match result is an Object Type 3.
        /// </summary>
        MatchObjLvl3 = 16,
        /// <summary>
        /// The match result is an Object Type 4.
        /// </summary>
        MatchObjLvl4 = 32,
        /// <summary>
        /// The match result is a State Variable.
        /// </summary>
        MatchSV = 64
    }

    /// <summary>
    /// Defines the search text changed enumeration.
    /// </summary>
    public enum WhichSearchTextChanged : uint
    {
        /// <summary>
        /// Zero means no search text field has changed.
        /// </summary>
        none = 0,
        deviceText = 1,
        hiqnetText = 2,
        objText = 3,
        /// <summary>
        /// Each value names one search text box; these are sequential values, unlike the flag bits
        /// of EMatchType.
        /// </summary>
        svText = 4
    }

    /// <summary>
    /// Defines the search result changed enumeration.
    /// </summary>
    public enum WhichSearchResultChanged : ushort
    {
        /// <summary>
        /// Indicates the changed search results are Venue Devices.
        /// </summary>
        DeviceResults = 0,
        /// <summary>
        /// Indicates the changed search results are Objects associated with devices.
        /// </summary>
        ObjectResults = 1,
        /// <summary>
        /// Indicates the changed search results are State Variables associated with devices.
        /// </summary>
        SVResults = 2,
        /// <summary>
        /// Indicates both the devices AND their associated objectes have changed search results.
        /// </summary>
        DeviceObjSVResults = 3,
        /// <summary>
        /// Indicates both the the objects AND state variables associated with devices have changed search results.
        /// 
        /// </summary>
        ObjSVResults = 4,
        /// <summary>
        /// Indicates that no match types were specified so no results matched the criteria.
        /// </summary>
        ClearedNodes = 5
    }
}
