/*
 * Device kinds are numbered from 0 in declared order, so Rack is the default of an unset field.
 */
namespace Foundation.Interfaces
{
    public enum DeviceCategory
    {
        Rack,
        ThirdPartyCameraAudioPort,
        ThirdPartyCameraOnlyPort,
        ThirdPartyCeilingMicrophonePort,
        EtherSoundPort,
        ThirdPartyEXE,
        PerformanceManagerOperationsClient,
        AmplifierPowerChannel,
        Amplifier,
        SoundWeb,
        GenericSpeaker,
        Beamforming,
        Audience_Speakers,
        Monitor_Speakers,
        DistributedFill_OutputChannel,
        Preset,
        /// <summary>
        /// None is 16, not 0, so an unset category reads as Rack rather than None.
        /// </summary>
        None,
        Container,
        Loudspeaker,
        PresetSelector,
    }
}
