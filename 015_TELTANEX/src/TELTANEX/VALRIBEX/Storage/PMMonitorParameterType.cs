/*
 * Gives names to the monitored parameters of an amplifier channel as numbers. The first group
 * counts up from 0. The middle group gives second names to values already in that group. The last
 * group carries on numbering past the first. Callers such as the EQ band builder pass these values
 * to look up a channel's monitor state variables.
 */
namespace TELTANEX.VALRIBEX.Storage
{
   /// <summary>
   /// The monitored parameters of an amplifier channel. The first 39 values index the per-channel
   /// monitor tables of PMAmplifierSVTableBasic (a 39-slot array); the other spellings callers use
   /// for those parameters stand for the same values.
   /// </summary>
   public enum PMMonitorParameterType
   {
      /// <summary>
      /// Implicit values run from InputClip = 0 to AESTrims = 38, so inserting or reordering a name
      /// here shifts every later table index.
      /// </summary>
      InputClip, InputMeter, TempLed, LimitLed, LoadLed, LoadAverge, ReadyLed, OutputClip,
      OutputMeter, OutputPeakMeter, OutputLevel, OutputMute, AC, BandGain, InputPeakLevelMeter,
      InputRMSLevelMeter, GainReductionMeter, LimiterThreshold, CoarseInputDelay, FineInputDelay,
      InputAttenuation, LoadMonitoring, CoarseDelayBypass, FineDelayBypass, EQBypassOne,
      EQBypassTwo, ArrayVolumeControl, SigGenFader, SigGenMute, VRackOutputWiringMode,
      VRackPrimaryInput, VRackSecondaryInput, LimiterSuiteEnable, PeakLimiterEnable,
      PeakLimiterSidechainEnable, RMSLimiterEnable, PriorityInputStatus, AESStatus, AESTrims,

      /// <summary>
      /// Each alias has an explicit value, so it does not advance the count. Because an alias
      /// equals its target, a switch cannot list both, and ToString on such a value may give either
      /// name.
      /// </summary>
      Mute = OutputMute, ClipIndicator = OutputClip, Level = OutputMeter,
      PeakLevel = OutputPeakMeter, Gain = OutputLevel, SI_ROUTER_AUD_ATTN = SigGenFader,
      SI_ROUTER_AUD_MUTE = SigGenMute, AESInputStatus = AESStatus,
      InputPriority = PriorityInputStatus, GainReduction = GainReductionMeter,
      InputRmsLevel = InputRMSLevelMeter,

      /// <summary>
      /// This group starts at 39, just past the table's range, and counts up: AttenuationLevel is
      /// 41. CoarseDelay and FineDelay here are separate values, not aliases of CoarseInputDelay or
      /// FineInputDelay.
      /// </summary>
      AESInput1ClockFrequency_AESTrims = AESTrims + 1, ArrayVolumePantherDanteChannel, AttenuationLevel,
      CircuitBypassNormalDelay, CircuitBypassSeqAdjDelay, CircuitLevelDelay, CoarseDelay,
      CourseDelayValue, CurrentLimiterStatus, DSPTemperature, DelayBypass, DelayFine,
      EndToEndLevel, FineDelay, HeatLimiterStatus, InputAverageLevel, InputSource_0_Fader,
      InputSource_0_Mute, LinkLevelDelay, LoadImpedance, LoadStatus, LowFrequencyHeadroom,
      MeterCurrent, MeterVoltage, MixViewInputAttenuation, OutputAverageLevel, OutputRmsLevel,
      Power, PowerAttenuationSetting, SystemStatus, TestModeEnable, mptAESHEALTH,
      mptREDUNDANCYSTATUS,
   }
}
