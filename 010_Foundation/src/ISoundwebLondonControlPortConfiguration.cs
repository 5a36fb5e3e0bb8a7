/*
 * Declares a device's control ports as observable input and output collections, and uses
 * Caliburn.Micro IHandle to receive messages about removed explorer preset columns and groups.
 * Mode changes go through per-port checks: whether a port fits, which extra ports a new mode
 * needs, and a Try setter that reports success as a bool.
 */
using System;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Foundation
{
    public interface ISoundwebLondonControlPortConfiguration : IGenericControlPortConfiguration, IGenerateRALRAREXDeviceXML, ILinqXml, IHandle<ExplorerPresetColumnRemovedMessage>, IHandle<ExplorerPresetGroupRemovedMessage>
    {
        ObservableCollection<ISoundwebLondonControlPort> Inputs { get; }
        ObservableCollection<ISoundwebLondonControlPort> Outputs { get; }
        bool TrySetMultipleControlPortBehavior(ISoundwebLondonControlPort originalPort, Enum newMode);
        bool VerifyThatControlPortFits(int controlPort);
        void ClearPartnerControlPorts(ISoundwebLondonControlPort controlPort);
        int[] GetAdditionalNeededControlPorts(ISoundwebLondonControlPort originalPort, Enum newMode);
        void NotifyOfSoundwebLondonXMLChange(); 
    }
}
