using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Utilities;

/// <summary>
/// Defines the <see cref="Foundation.Interfaces.Controls" />
/// </summary>
namespace Foundation.Interfaces.Controls
{
    #region Delegates
    /// <summary>
    /// Defines the AdvSearchUserChoiceChangedHandler delegate
    /// </summary>
    /// <param name="matchType">The <see cref="EMatchType"/></param>
    public delegate void AdvSearchUserChoiceChangedHandler(EMatchType matchType);
    #endregion Delegates

    /// <summary>
    /// Defines the <see cref="IAdvancedParameterSearchEngine" />
    /// </summary>
    public interface IAdvancedParameterSearchEngine : IDisposable
    {
        #region Events
        /// <summary>
        /// The <see cref="SearchResultsChanged"/>
        /// </summary>
        event SearchResultChangedHandler SearchResultsChanged;
        #endregion Events

        #region Methods
        /// <summary>
        /// The OnSearchTextChanged
        /// </summary>
        /// <param name="which">Defines the <see cref="WhichSearchTextChanged"/></param>
        /// <param name="data">The <see cref="string"/></param>
        void OnSearchTextChanged(WhichSearchTextChanged which, string data);

        /// <summary>
        /// The OnCombinedQueryChange
        /// </summary>
        /// <param name="matchType">Defines the <see cref="EMatchType"/></param>
        void OnCombinedQueryChange(EMatchType matchType);

        /// <summary>
        /// The IsSearchStringValid
        /// </summary>
        /// <param name="searchString">The <see cref="string"/></param>
        /// <returns>The <see cref="bool"/></returns>
        bool IsSearchStringValid(string searchString);

        /// <summary>
        /// The CollectResults
        /// </summary>
        /// <param name="ignoreDevices">The <see cref="bool"/></param>
        void CollectResults(bool ignoreDevices = false);
        #endregion Methods

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether KillSearch
        /// </summary>
        bool KillSearch { get; set; }

        /// <summary>
        /// Gets or sets the IUserChoices
        /// </summary>
        IAdvancedParameterSearchUserChoice IUserChoices { get; set; }

        /// <summary>
        /// Gets the ObjectSearchResults
        /// </summary>
        IEnumerable<IAdvancedParameterSearchResult<IQNetAddress>> ObjectSearchResults { get; }

        /// <summary>
        /// Gets the ParameterSearchResults
        /// </summary>
        IEnumerable<IAdvancedParameterSearchResult<ISVAddress>> ParameterSearchResults { get; }

        /// <summary>
        /// Gets the NodeSearchResults
        /// </summary>
        IEnumerable<IAdvancedParameterSearchResult<ushort>> NodeSearchResults { get; }
        #endregion Properties
    }

    /// <summary>
    /// Defines the <see cref="IAdvancedParameterSearchEngineFactory" />
    /// </summary>
    public interface IAdvancedParameterSearchEngineFactory
    {
        #region Methods
        /// <summary>
        /// The MakeSearchEngine
        /// </summary>
        /// <returns>The <see cref="IAdvancedParameterSearchEngine"/></returns>
        IAdvancedParameterSearchEngine MakeSearchEngine();
        #endregion Methods
    }

    /// <summary>
    /// Defines the <see cref="IAdvancedParameterSearchResult{T}" />
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IAdvancedParameterSearchResult<T>
    {
        #region Properties
        /// <summary>
        /// Gets the Item
        /// </summary>
        T Item { get; }

        /// <summary>
        /// Gets the Id
        /// </summary>
        ulong Id { get; }

        /// <summary>
        /// Gets or sets the MatchType
        /// </summary>
        EMatchType MatchType { get; set; }

        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the Address
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Gets the Values
        /// </summary>
        Dictionary<ulong, T> Values { get; }
        #endregion Properties
    }

    /// <summary>
    /// Defines the <see cref="IAdvancedParameterSearchStateVariableLocator" />
    /// </summary>
    public interface IAdvancedParameterSearchStateVariableLocator
    {
        #region Methods
        /// <summary>
        /// The GetSVsFromResult
        /// </summary>
        /// <param name="inputSVR">The <see cref="IAdvancedParameterSearchResult{ISVAddress}"/></param>
        /// <param name="searchEngine">The <see cref="IAdvancedParameterSearchEngine"/></param>
        /// <returns>The <see cref="IEnumerable{IDeviceStateVariable}"/></returns>
        IEnumerable<IDeviceStateVariable> GetSVsFromResult(IAdvancedParameterSearchResult<ISVAddress> inputSVR, IAdvancedParameterSearchEngine searchEngine);
        #endregion Methods
    }

    /// <summary>
    /// Defines the <see cref="IAdvancedParameterSearchUserChoice" />
    /// </summary>
    public interface IAdvancedParameterSearchUserChoice
    {
        #region Events
        /// <summary>
        /// Raised with the combined match type whenever the user's search choices change.
        /// </summary>
        event AdvSearchUserChoiceChangedHandler UserChoiceChanged;
        #endregion Events

        #region Properties
        /// <summary>
        /// Gets or sets the Nodes
        /// </summary>
        List<ushort> Nodes { get; set; }

        /// <summary>
        /// Gets the OldNodes
        /// </summary>
        List<ushort> OldNodes { get; }

        /// <summary>
        /// Object addresses the user has selected to search within.
        /// </summary>
        List<IQNetAddress> Objects { get; set; }

        /// <summary>
        /// State-variable addresses the user has selected to search within.
        /// </summary>
        List<ISVAddress> Parameters { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// The Clear
        /// </summary>
        void Clear();

        /// <summary>
        /// The DataSelectionChanged
        /// </summary>
        /// <param name="info">The <see cref="IAdvancedParameterSearchResult{string}"/></param>
        void DataSelectionChanged(IAdvancedParameterSearchResult<string> info);
        #endregion Methods
    }

    /// <summary>
    /// Defines the <see cref="IDeserializedDeviceStateLogic" />
    /// </summary>
    public interface IDeserializedDeviceStateLogic
    {
        #region Properties
        /// <summary>
        /// Gets the NodeList
        /// </summary>
        List<string> NodeList { get; }

        /// <summary>
        /// Gets the SoundFile
        /// </summary>
        string SoundFile { get; }

        /// <summary>
        /// Gets the OnText
        /// </summary>
        string OnText { get; }

        /// <summary>
        /// Gets the OffText
        /// </summary>
        string OffText { get; }

        /// <summary>
        /// Gets the ActiveEvent
        /// </summary>
        string ActiveEvent { get; }

        /// <summary>
        /// Gets the ActiveQualifier
        /// </summary>
        string ActiveQualifier { get; }

        /// <summary>
        /// Gets the ActiveAction
        /// </summary>
        string ActiveAction { get; }

        /// <summary>
        /// Gets the InActiveEvent
        /// </summary>
        string InActiveEvent { get; }

        /// <summary>
        /// Gets the InActiveQualifier
        /// </summary>
        string InActiveQualifier { get; }

        /// <summary>
        /// Gets the InActiveAction
        /// </summary>
        string InActiveAction { get; }

        /// <summary>
        /// Gets a value indicating whether DisableSound
        /// </summary>
        bool DisableSound { get; }

        /// <summary>
        /// Gets a value indicating whether EnableActivePresets
        /// </summary>
        bool EnableActivePresets { get; }

        /// <summary>
        /// Gets a value indicating whether EnableInactivePresets
        /// </summary>
        bool EnableInactivePresets { get; }

        /// <summary>
        /// Gets a value indicating whether EnableSound
        /// </summary>
        bool EnableSound { get; }

        /// <summary>
        /// Gets the EventList
        /// </summary>
        List<string> EventList { get; }

        /// <summary>
        /// Gets the Logic
        /// </summary>
        string Logic { get; }

        /// <summary>
        /// Gets a value indicating whether EnableText
        /// </summary>
        bool EnableText { get; }
        #endregion Properties
    }

    /// <summary>
    /// Defines the <see cref="IDeviceCount" />
    /// </summary>
    public interface IDeviceCount
    {
        #region Properties
        /// <summary>
        /// Gets the Count
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets or sets the MaxCount
        /// </summary>
        int MaxCount { get; set; }
        #endregion Properties
    }

    /// <summary>
    /// Defines the <see cref="IDeviceStateLogic" />
    /// </summary>
    public interface IDeviceStateLogic : ILinqXml, IDisposable
    {
        #region Properties
        /// <summary>
        /// Gets or sets the Logic
        /// </summary>
        string Logic { get; set; }

        /// <summary>
        /// Gets or sets the Nodes
        /// </summary>
        List<string> Nodes { get; set; }

        /// <summary>
        /// Gets or sets the NodeEventList
        /// </summary>
        List<string> NodeEventList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether EnableSound
        /// </summary>
        bool EnableSound { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether DisableSound
        /// </summary>
        bool DisableSound { get; set; }

        /// <summary>
        /// Gets or sets the SoundFile
        /// </summary>
        string SoundFile { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether EnableText
        /// </summary>
        bool EnableText { get; set; }

        /// <summary>
        /// Gets or sets the OnText
        /// </summary>
        string OnText { get; set; }

        /// <summary>
        /// Gets or sets the OffText
        /// </summary>
        string OffText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether EnableActivePresets
        /// </summary>
        bool EnableActivePresets { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether EnableInactivePresets
        /// </summary>
        bool EnableInactivePresets { get; set; }

        /// <summary>
        /// Gets or sets the ActivePreset
        /// </summary>
        IPresetInformation ActivePreset { get; set; }

        /// <summary>
        /// Gets or sets the InactivePreset
        /// </summary>
        IPresetInformation InactivePreset { get; set; }
        #endregion Properties

        #region Events
        /// <summary>
        /// The <see cref="DeviceStateChanged"/>
        /// </summary>
        event DeviceStateChangedDelegate DeviceStateChanged;
        #endregion Events

        #region Methods
        /// <summary>
        /// The GoActive
        /// </summary>
        void GoActive();

        /// <summary>
        /// The Deactivate
        /// </summary>
        void Deactivate();

        /// <summary>
        /// The Evaluate
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        bool Evaluate();
        #endregion Methods
    }

    /// <summary>
    /// Defines the <see cref="IPresetInformation" />
    /// </summary>
    public interface IPresetInformation
    {
        #region Properties
        /// <summary>
        /// Gets or sets the Event
        /// </summary>
        string Event { get; set; }

        /// <summary>
        /// Gets or sets the Qualifier
        /// </summary>
        string Qualifier { get; set; }

        /// <summary>
        /// Gets or sets the Action
        /// </summary>
        string Action { get; set; }
        #endregion Properties
    }

    /// <summary>
    /// Defines the <see cref="IToolSupport" />
    /// </summary>
    public interface IToolSupport
    {
        #region Properties
        /// <summary>
        /// Sets a value indicating whether RulesEventActive
        /// </summary>
        bool RulesEventActive { set; }
        #endregion Properties
    }

    /// <summary>
    /// Defines the <see cref="ITypeBrowserTreeStore" />
    /// </summary>
    public interface ITypeBrowserTreeStore : IDisposable
    {
        #region Properties
        /// <summary>
        /// Gets or sets the SearchExtensionTypes
        /// </summary>
        string[] SearchExtensionTypes { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// The RepopulateChildren
        /// </summary>
        /// <param name="treeItem">The <see cref="ITypeBrowserTreeItem"/></param>
        void RepopulateChildren(ITypeBrowserTreeItem treeItem);
        #endregion Methods
    }
}
