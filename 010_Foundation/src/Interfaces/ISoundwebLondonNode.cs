/*
 * Declares the contract for a Soundweb London node in a design. It combines control port, device
 * XML file, parameter queue, wiring, sample rate and HiQnet link capabilities. It then adds I/O
 * card configuration, audio and logic object factories each with its own Guid, serial port
 * settings, dynamic meter bookkeeping and hooks around XML serialization. Two events report sample
 * rate changes and disposal.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Because this interface inherits from many base interfaces, an implementing class must
    /// provide every member of each base interface as well as the members declared here.
    /// </summary>
    public interface ISoundwebLondonNode : IHaveControlPorts, IHaveDeviceXMLFiles, ISendParameterQueue, INeedInitialConfiguration, ICannotBePastedOnNewSurface,
        IConfigurableNode, IWirableNode, IHaveSampleRate, ICanHostHiQnetLinks, IHaveConfigurationMarker, INode
    {
        event SampleRateChanged SampleRateChanged;
        event IsDisposingHandler IsDisposing;

        void ReadInControlPorts();
        /// <summary>
        /// C# requires both out values to be assigned before any normal return, so they are set
        /// even when the method returns false; use the bool to decide whether to use them.
        /// </summary>
        bool GetOnlineNode(out IDetectedNode node, out ITCPNetInfo netInfo);
        void UpdatePendingControlPorts();
        List<XElement> SerializeControlPortConfigFiles();
        bool CanCreateAudioSurface { get; }
        bool HasControlPorts { get; }
        bool CanCreateControlPortConfiguration { get; }
        bool PoPropertiesConsistent(bool showWarnings);
        bool SampleRate48KOnly { get; }
        List<IQSurfaceDynamicMeterModel> PinnedDynamicMetersModelList { get; set; }
        List<IGenericControlPortConfiguration> ControlPortConfigurations { get; }
        IIOCardConfiguration IOCards { get;  }
        /// <summary>
        /// Takes the new card set and returns a list of processing objects. A caller can call
        /// HasNoSVsInPresetsOrUserWantsToContinueWithCardSetupChangeAnyway before making this
        /// change.
        /// </summary>
        List<IProcessingObject> ChangeConfiguration(IIOCardConfiguration newCards);
        bool IsIOConfigurable { get; }

        IProcessingObjectFactory AudioFactory { get; }
        ILogicObjectFactory LogicFactory { get; }

        Guid AudioGuid { get; }
        Guid LogicGuid { get; }
        Guid ControlPortGuid { get; }

        IEnumerable<IProcessingObjectType> AllKnownTypes { get; }

        bool CanAddLO(LogicObjectType loType);

        /// <summary>
        /// Serial port settings use the BaudRate, DataBits, StopBits and Parity types, and the
        /// on/off switches use the YesOrNo and OnOff types.
        /// </summary>
        OnOff TwoChannelMode { get; set; }
        BaudRate BaudRate { get; set; }
        DataBits DataBits { get; set; }
        StopBits StopBits { get; set; }
        Parity Parity { get; set; }
        YesOrNo ACK { get; set; }
        YesOrNo OptimizedSubscriptions { get; set; }
        YesOrNo OptimizedChangeBlock { get; set; }
        YesOrNo SubscribeControlPorts { get; set; }
        YesOrNo RecallControlPorts { get; set; }
        IFTPClientFactory FTPClientFactory { get; set; }
        void DockStateChange(IWireDock dock, bool state);
        Utilities.ErrorStatus GetErrorCondition();
        Utilities.ErrorStatus ValidateName(string name);

        Utilities.FormId LondonNodeFormId { get; set; }

        IDesignerPanel DevicePanel { get; set; }

        void SetSafeMode(bool safeMode);

        IDynamicMeterPO DynamicMeterPO { get; }
        int DynamicMeterCount { get; set; }
        /// <summary>
        /// This value is the # of unsigned word state variables available for the Dynamic Meter function. 
        /// Used by metering to determine how many dynamic meters can be added. 
        /// </summary>
        int DynamicMetersAvailable { get; set; }

        /// <summary>
        /// The hooks receive the XmlTextWriter or XmlTextReader in use, so they write or read at
        /// that stream's current position.
        /// </summary>
        void PreSerializationHook(System.Xml.XmlTextWriter w);
        void PreDeserializationHook(System.Xml.XmlTextReader r);
        bool IsLoaded { get; set; }
        void RemoveDynamicMeterModel(IQSurfaceDynamicMeterModel meterModel);
        void ClearAllMeterModels();
        bool PoConfigurationNeedsReload { get; set; }
        /// <summary>
        /// True when no preset holds a state variable of the node, or when the user, asked, goes
        /// on with the card setup change that would drop them.
        /// </summary>
        bool HasNoSVsInPresetsOrUserWantsToContinueWithCardSetupChangeAnyway();
    }
}
