namespace Explorer
{
    /// <summary>
    /// Kind of audio card fitted in a slot, one byte per slot in a device's card info; 0 is an
    /// empty slot.
    /// </summary>
    public enum AudioCardType : byte
    {
        kAudioCardType_AnalogInput = 1,
        kAudioCardType_AnalogOutput,
        kAudioCardType_DigitalInput,
        kAudioCardType_DigitalOutput,
        kAudioCardType_AEC_AnalogXdigitalInput,
        kAudioCardType_TelephoneInput,
        kAudioCardType_VoIPInput,
    }
}
