using System.ComponentModel;
using Foundation.Interfaces.VELROVEL;

namespace Foundation.Interfaces
{
    /// <summary>
    /// performs a check for matching a device to a wireless preset
    /// </summary>
    public delegate enumMatch MatchDevice(IAKGDevice device);

    /// <summary>
    /// Converts a device name to its trimmed equivalent
    /// </summary>
    public delegate string ConvertDeviceNameTrim(string DeviceName, CharacterConversion convert);

    // For all Actuall 4 Devices

    public interface IAKGDevice : INotifyPropertyChanged
    {
        /// <summary>
        /// Domain Address 
        /// </summary>
        ushort DomainAddress { set; get; }
        
        /// <summary>
        /// which band the device is using
        /// </summary>
        string BandName { get; }

        /// <summary>
        /// HUB Address
        /// </summary>
        ushort HUBAddress { set; get; }
        
        
        /// <summary>
        /// Slot index on the HUB; read-only here, so it is set by the implementation.
        /// </summary>
        byte SlotIndex { get; }
        /// <summary>
        /// the frequency of the device in a formatted form
        /// </summary>
        string FormattedFrequencyValue { get; set; }
        /// <summary>
        /// the frequency of the device
        /// </summary>
        double Frequency { get; set; }

        /// <summary>
        /// the name of the 4-Device
        /// <para>hiqnet methods are called to update the device name according to device firmware version</para>
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// contains the current peresets for the current band of the device
        /// </summary>
        IAKGRFPresets RFPresetInformation { get; }
        /// <summary>
        /// true if the device is in a scan mode
        /// </summary>
        bool IsScanDevice { get; set; }
        /// <summary>
        /// Microphone gain as display text, read-only through this contract.
        /// </summary>
        string MicGainValue { get; }
        /// <summary>
        /// Show Device box in an increased size
        /// </summary>
        bool IsIncreasedSize { get; set; }
        /// <summary>
        /// RF monitor value for Antenna A.
        ///<para>Value will represent the power of the input signal.</para>
        ///<para>0% - No signal present</para>
        ///<para>100% - Clipped signal</para>
        /// </summary>
        double RFMonitorValueA { get; set; }
        /// <summary>
        /// RF monitor value for Antenna B.
        ///<para>Value will represent the power of the input signal.</para>
        ///<para>0% - No signal present</para>
        ///<para>100% - Clipped signal</para>
        /// </summary>
        double RFMonitorValueB { get; set; }
        /// <summary>
        /// true if this is currently choosen antenna for device A 
        /// </summary>
        bool AntennaA { get; set; }
        /// <summary>
        /// true if this is currently choosen antenna for device B
        /// </summary>
        bool AntennaB { get; set; }
      
        /// <summary>
        /// sends to me out
        /// </summary>
        void ToSV_DeviceName();
        
        /// <summary>
        /// sends to me out
        /// </summary>
        void ToSV_PowerMode();
                
        /// <summary>
        /// sends to me out
        /// </summary>
        void ToSV_Mute();

        /// <summary>
        /// sends to me out
        /// </summary>
        void ToSV_RFSquelch();
        
            
        /// <summary>
        /// sends to me out
        /// </summary>
        void ToSV_RFPower(bool onlyRFPowerSV);

        /// <summary>
        /// sends to me out
        /// </summary>
        void ToSV_RFPreset();

        /// <summary>
        /// sends to me out
        /// </summary>
        void ToSV_RFPresetMode();

        /// <summary>
        /// sends to me out
        /// </summary>
        void ToSV_RFFrequency();

        /// <summary>
        /// sends to me out
        /// </summary>
        void ToSV_Encryption(DSREncryptions type);

        /// <summary>
        /// returns the trimmed devicename
        /// </summary>
        /// <param name="DeviceName"></param>
        string TrimDeviceName(string DeviceName, CharacterConversion convert);
        
        /// <summary>
        /// updates Frequency value with actual value from device
        /// </summary>
        double RFFrequencyActual { get; set; }
        
        /// <summary>
        /// Device Status flags
        /// </summary>
        DSREncryptions DSREncryption { get; set; }

        /// <summary>
        /// true if current device is a match by properties to the current venue frequencys
        /// </summary>
        enumMatch Match { get; }
        
        /// <summary>
        /// current device type
        /// </summary>
        enumDeviceType DeviceType { get; }

        /// <summary>
        /// updated from VAD if frequency scan was not succesfull.
        /// </summary>
        enumDeviceFreqState FreqState { get; set; }

       
        /// <summary>
        /// returns true if the device has enough hiqnet packets to change rf power
        /// </summary>
        /// <returns></returns>
        bool HasRFPowerSettings();

        /// <summary>
        /// sends out the new value to device and the HUB
        /// </summary>
        /// <param name="frequency"></param>
        void SendToDevice(double frequency);

        /// <summary>
        /// switch locate on the HUB device
        /// </summary>
        bool IsLocateOn { get; set; }

        /// <summary>
        /// true if the device is matched
        /// </summary>
        bool IsLocated { get; set; }

        /// <summary>
        /// power the device on and off
        /// </summary>
        /// <param name="status"></param>
        void PowerOnOffDevice(bool status);
       
        /// <summary>
        /// map the value from VAD to our enum
        /// </summary>
        IPresetItem RoomSimulation { get; set; }
        
        /// <summary>
        /// map the value from VAD to our enum
        /// </summary>
        IPresetItem Compressor { get; set; }
        
        /// <summary>
        /// map the value from VAD to our enum
        /// </summary>
        IPresetItem Equiliser { get; set; }

        /// <summary>
        /// map the value from VAD to our enum
        /// </summary>
        IPresetItem IVMAudioMode { get; set; }
        /// <summary>
        /// Low cut frequency, switched on and off independently through LowCutOnOff.
        /// </summary>
        double LowCutFrequency { get; set; }
        bool LowCutOnOff { get; set; }

        bool IsSelected { get; set; }
        bool IsByPassed { get; set; }
        string RFSquelchLevel { get; }
        string IVMRFPower { get; set; }
        bool IsOn { get; set; }
        /// <summary>
        /// The FromSV_ members read values back from state variables, the counterpart of the ToSV_
        /// senders.
        /// </summary>
        bool FromSV_RFPreset();
        double FromSV_RFFrequency();
        bool FromSV_RFPresetMode();
        bool IsScanning { get; set; }
        /// <summary>
        /// flag that you have packets from and too the 2nd device
        /// </summary>
        bool IsChannelTwoDevice { get; }
        string FromSV_RFPower();

        /// <summary>
        /// Virtual device this device belongs to; read-only through this contract.
        /// </summary>
        IAKGVirtualDevice VirtualDevice { get; }

        /// <summary>
        /// Index of the preset country, matching IAKGPresetCountry.Index.
        /// </summary>
        int CountryIndex { get; set; }
    }
}
