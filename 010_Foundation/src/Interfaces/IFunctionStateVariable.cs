using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A state variable whose value drives an attached list of functions and which serialises
    /// itself to XML.
    /// </summary>
    public interface IFunctionStateVariable : IDeviceStateVariable, IStreamXml, System.IDisposable
    {
        /// <summary>
        /// Returns false when the new ID cannot be applied.
        /// </summary>
        bool ChangeID(ushort newID);

        /// <summary>
        /// A function state variable can be renamed, unlike a device's.
        /// </summary>
        new string Name { get; set; }
        ReadOnlyCollection<ISVFunction> Functions { get; }

        /// <summary>
        /// Set the current value without running attached functions
        /// </summary>
        void SetValueWithoutCallingFunctions(byte value);

        /// <summary>
        /// Give the FSV the current list of functions. Done when making a new one
        /// from preferences.
        /// </summary>
        void ProvideNewFunctionList(List<ISVFunction> functions);

        /// <summary>
        /// Give the FSV the current list of function names. Done when making a new one
        /// from preferences.
        /// </summary>
        void ProvideNewFunctionNames(List<string> names);

        /// <summary>
        /// MakeExplorerItem builds a new tree item under a parent; RemakeExplorerItem replaces an
        /// existing one.
        /// </summary>
        IFunctionStateVariableExplorerItem MakeExplorerItem(ITreeViewItem parent, IWindowGovernor governor, IPreferences preferences, IStateMachine stateMachine);
        IFunctionStateVariableExplorerItem RemakeExplorerItem(IFunctionStateVariableExplorerItem oldExplorerItem, IWindowGovernor governor, IPreferences preferences, IStateMachine stateMachine);

        /// <summary>
        /// Key of the element owning the functions; it is settable so ownership can be reassigned.
        /// </summary>
        IVenueElementKey FunctionOwner { get; set; }
        FunctionSVMode FunctionMode { get; }

        /// <summary>
        /// Rebuilds state from XML, and needs the function factory to recreate the functions.
        /// </summary>
        void ResetFromXml(XElement xmlBlock, ISVFunctionFactory functionFactory);
        XElement ToXml();
    }
}
