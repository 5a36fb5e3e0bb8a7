using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface describing operations for an <see cref="IWirableModel"/>.
    /// </summary>
    public interface IWirableObject : IWirableModel, IVisible, IHavePresets, ILinqXml
    {
        /// <summary>
        /// Forces our object to regenerate the panel that we would normally create once in
        /// <see cref="GetControlPanel"/>.
        /// </summary>
        void RegeneratePanel();

        /// <summary>
        /// Gets a <see cref="PropertyDescriptorCollection"/> of our properties that is lazy loaded so it must
        /// be re-generated if the structure of our model changes.
        /// </summary>
        PropertyDescriptorCollection Properties { get; }

        /// <summary>
        /// Gets the parent <see cref="IWirableVirtualDevice"/> to which this <see cref="IWirableObject"/>
        /// belongs.
        /// </summary>
        IWirableVirtualDevice ParentVirtualDevice { get;}

        /// <summary>
        /// Gets a <see cref="string"/> representing the URL to use for fetching context-sensitive help.
        /// </summary>
        string HelpLink { get; }

        /// <summary>
        /// Gets or sets a value indicating whether or not this instance is implicitly created as part of its parent's creation.
        /// </summary>
        bool IsDefaultObject { get; set; }

        /// <summary>
        /// Gets the minimum height of the object when sent down the wire.
        /// </summary>
        double MinimumHeight { get; }

        /// <summary>
        /// Gets the minimum width of the object when sent down the wire.
        /// </summary>
        double MinimumWidth { get; }

        /// <summary>
        /// Gets or sets a property that will not allow the panel to autosize.
        /// </summary>
        bool DisablePanelAutoSize { get; set; }

        /// <summary>
        /// Gets the string representing the processing path.  Is used when loading data wires from
        /// XML.
        /// </summary>
        string ProcessingObjectType { get; }

        /// <summary>
        /// Gets whether or not we are in FitToGrid.
        /// </summary>
        bool FitToGrid { get; }

        /// <summary>
        /// Method to be called when doing an undo in <see cref="IWirableObject"/>s change fit to grid method.
        /// </summary>
        /// <param name="enableFitToGrid">The enableFitToGrid argument from the change fit to grid method.</param>
        void ApplyFitToGrid(bool enableFitToGrid);

        #region Visual datat members

        /// <summary>
        /// Gets or sets a value indicating whether or not we should display our name.
        /// </summary>
        bool ShowObjectName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not we should display our type.
        /// </summary>
        bool ShowObjectType { get; set; }

        #endregion

        #region Controls

        /// <summary>
        /// Gets or sets an implementation defined collection that defines the
        /// controls this object should display on its control panel.
        /// </summary>
        Object Controls { get; set; }

        #endregion

        /// <summary>
        /// The state variables that this object exposes. Watchers and subscription calls build on
        /// this list.
        /// </summary>
        List<IDeviceStateVariable> DeviceStateVariables { get; }
        
        /// <summary>
        /// Gets the <see cref="XElement"/> that represents the panel for this <see cref="IWirableObject"/>.
        /// </summary>
        /// <returns>The <see cref="XElement"/> that defines the panel for this instance.</returns>
        XElement GetControlPanel();

        /// <summary>
        /// Gets a value indicating whether or not a needs a custom edit control panel.
        /// </summary>
        bool NeedCustomEditControlPanel { get; }

        /// <summary>
        /// Takes the input string and returns a formatted string.
        /// </summary>
        string CustomEditControlPanel(string panelString);

        /// <summary>
        /// Gets the panel name for an <see cref="IWirableObject"/>
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The panel name.</returns>
        string GetPanelName(IWirableNode parent);

        /// <summary>
        /// Gets the icon for an <see cref="IWirableObject"/>
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The <see cref="Icon"/>.</returns>
        Icon GetIcon(IWirableNode parent);

        #region Dock Indexing

        /// <summary>
        /// Calls the <see cref="IAmDevice.FireWireHasBeenDockedOrUndocked"/>, which allows
        /// devices to modify visibility or state.
        /// </summary>
        /// <param name="isDocked">Whether or not this dock is docked.</param>
        /// <param name="wireDock">The <see cref="IWireDock"/>.</param>
        /// <param name="wire">The <see cref="IWireModel"/>.</param>
        void WireHasBeenDockedOrUndocked(bool isDocked, IWireDock wireDock, IWireModel wire);

        /// <summary>
        /// Attaches an EQ graph to this instance.
        /// </summary>
        /// <param name="graph">The graph to attach.</param>
        void AttachEQGraph(object graph);

        /// <summary>
        /// Gets the input dock index.
        /// </summary>
        /// <param name="dock">Connector in question.</param>
        /// <returns>Input dock index or null.</returns>
        int? GetInputDockIndex(IConnector dock);

        /// <summary>
        /// Gets the output dock index.
        /// </summary>
        /// <param name="dock">Connector in question.</param>
        /// <returns>Output dock index or null.</returns>
        int? GetOutputDockIndex(IConnector dock);

        #endregion

        /// <summary>
        /// Gets or sets the panel.
        /// </summary>
        ICustomControlPanel Panel { get; set; }
        
        /// <summary>
        /// Gets or sets the form id.
        /// Can be null, only used for Form Host objects.
        /// </summary>
        Utilities.FormId PanelFormId { get; set; }

        /// <summary>
        /// Proposes a new location while a group is being moved. keysOfObjectsBeingMoved lists
        /// everything moving together, so that the object does not treat its fellow movers as
        /// obstacles. The returned point is the location that was actually accepted.
        /// </summary>
        System.Windows.Point DoLocationChange(System.Windows.Point location, IList<IVenueElementKey> keysOfObjectsBeingMoved);

        #region Events

        /// <summary>
        /// Gets called when a dock is changed.
        /// </summary>
        event DockChangedEvent DockChanged;

        /// <summary>
        /// Gets called when my name changes.
        /// </summary>
        event NameChangedEvent NameChanged;

        /// <summary>
        /// Gets called when the name label is changed.
        /// </summary>
        event NodeNameChangedEvent NodeNameChanged;

        /// <summary>
        /// Gets called when the show name label property has changed.
        /// </summary>
        event ShowLabelChangedEvent ShowNameChanged;

        /// <summary>
        /// Gets called when the show type has changed.
        /// </summary>
        event ShowLabelChangedEvent ShowTypeChanged;

        /// <summary>
        /// Gets called when this node is selected in the venue explorer.
        /// </summary>
        event ExplorerSelectionEvent ExplorerSelection;

        /// <summary>
        /// Event which parents of a <see cref="IWirableObject"/> can attach to to be notified when that instance
        /// needs hqp state variable deviceValueChangeRequest.
        /// </summary>
        event StateVariablesRefreshedEventHandler StateVariablesRefreshed;

        #endregion

        /// <summary>
        /// Records whether the control panel was open when the project was saved, so that it can be
        /// reopened on load.
        /// </summary>
        bool IsPanelOpenDuringSave { get; }

        /// <summary>
        /// Method which causes the red highlighting for the parent <see cref="IWirableObject"/> to 
        /// be updated for the input or output with the supplied <paramref name="index"/>.
        /// </summary>
        /// <param name="isInput">Whether this mute event is on an input</param>
        /// <param name="index">Which input or output.</param>
        /// <param name="newValue">Whether it should be in or out.</param>
        void NotifyRedHighlightingChanged(bool isInput, int index, bool newValue);

        /// <summary>
        /// Raises ExplorerSelection so that listeners react when this node is selected in the venue
        /// explorer.
        /// </summary>
        void FireExplorerSelectionEvent();

        /// <summary>
        /// Gets the signal information from an output.
        /// </summary>
        /// <param name="outputNumber">Output number to query.</param>
        /// <returns>Desired signal information.</returns>
        XElement GetSignalInfoFromOutput(int outputNumber);

        /// <summary>
        /// Takes an input and an element.  The element
        /// can contain all sorts of int information about signal types.
        /// </summary>
        /// <param name="inputNumber">Input number</param>
        /// <param name="elem">Element containing signal type information.</param>
        void SendSignalInfoToInput(int inputNumber, XElement elem);

        /// <summary>
        /// Gets signal information.
        /// </summary>
        /// <param name="inputNumber">Current input being used.</param>
        /// <returns>If the input is locked, will return the lockDataElement
        /// Otherwise, will return the proper signalInfoElement.</returns>
        XElement GetSignalInfoFromInput(int inputNumber);

        /// <summary>
        /// Number of inputs. Index arguments to the input methods, such as GetMuteSVForInput and
        /// DoesInputHaveRedHighlight, are expected to lie below this count.
        /// </summary>
        int NumberOfInputs { get; set; }
        /// <summary>
        /// Number of outputs. Output index arguments are expected to lie below this count.
        /// </summary>
        int NumberOfOutputs { get; set; }

        #region HandlingPort Highlighting
        //Handles Port Highlighting
        /// <summary>
        /// Gets whether or not an input has red highlighting
        /// </summary>
        /// <param name="index">index of input</param>
        /// <returns>true if highlighted; false if not</returns>
        bool DoesInputHaveRedHighlight(int index);

        /// <summary>
        /// Gets whether or not an output has red highlighting
        /// </summary>
        /// <param name="index">index of input</param>
        /// <returns>true if highlighted; false if not</returns>
        bool DoesOutputHaveRedHighlight(int index);

        /// <summary>
        /// If we are a receiver of the Data we will accept the signal name overrides.
        /// </summary>
        void SetSignalNamingOverrides(List<string> inputs, List<string> outputs);

        /// <summary>
        /// Since we are a transmitter, we want to query our receivers
        /// and get the signalNaming list.
        /// </summary>
        List<string> GetSignalNameOverrides(bool inputs);
        #endregion

        #region Mutual HiQnetMessage Generation

        /// <summary>
        /// Method to return the mute number of a specified input
        /// </summary>
        ushort? GetMuteSVForInput(int index);

        /// <summary>
        /// Gets all of the mute SVs associated with our inputs.
        /// </summary>
        /// <returns>List of all of the mute SV numbers associated with our inputs.</returns>
        System.Collections.Generic.List<ushort> GetAllMuteSVsForInputs();

        /// <summary>
        /// Gets the GridMute SV for an output.
        /// </summary>
        /// <param name="index">Output in question.</param>
        /// <returns>StateVariable Number for the Mute SV.</returns>
        ushort? GetMuteSVForOutput(int index);

        /// <summary>
        /// Gets all of the mute SVs associated with our outputs.
        /// </summary>
        /// <returns>List of all of the mute SV numbers associated with our outputs.</returns>
        System.Collections.Generic.List<ushort> GetAllMuteSVsForOutputs();

        #endregion

        /// <summary>
        /// Create initial connection for this object and all of its input connects.  Called when explicitly
        /// wanting to ensure staete.
        /// </summary>
        void InitializeConnections();
    }
}
