namespace TELTANEX.VALRIBEX.Storage
{
   /// <summary>
   /// The choices of a speaker tuning (throw, crossover, cardioid, downfill, powered input) and of
   /// the circuiting of a container. The tuning values are stored as bytes in the preset database,
   /// so each spelling the preset sheets use stands for the same value as the tuning's own.
   /// </summary>
   public enum Throw
   {
      Unspecified,
      ST, LT, NA, MAIN, SPEECH, NF, XLT, EXLT, Narrow,
      MONITOR, MON = MONITOR,
      ST1x, ST1X = ST1x, ST2x, ST2X = ST2x, ST3x, ST3X = ST3x,
      LT1x, LT1X = LT1x, LT2x, LT2X = LT2x, LT3x, LT3X = LT3x,
      // The array calculator's throws.
      Wide, Fixed, Tiltable, Tight, Custom, Subwoofer, ShortThrow = ST,
   }

   public enum Crossover
   {
      None, NONE = None,
      C60, x_60 = C60, C80, x_80 = C80, C100, x_100 = C100, C120, x_120 = C120,
      C160, x_160 = C160, C300, x_300 = C300,
      C60_120, x_60_120 = C60_120, C60_160, x_60_160 = C60_160, C60_300, x_60_300 = C60_300,
      C2W, W2 = C2W, C2WX, W2X = C2WX, C2W_STX_VRX, W2_Blur,
      C3W60, W3x_60 = C3W60, C3W80, W3x_80 = C3W80, W3x_120, C3WX, W3X = C3WX,
      CX, X = CX, CDF, DF = CDF,
      None_Downfill, None_Downfill_3246, None_Downfill_3266,
      Presets_VT4886_80_56, Presets_VT4886_90_56, Presets_VT4886_90_3366,
      CsCrossover_VT4886CS_80_56, CsCrossover_VT4886CS_90_56, CsCrossover_VT4886CS_90_3366,
      Natural,
      // The array calculator's crossover modes (Bw6_1 and Bw6_2 are two choices of one mode).
      Bu12, Bu18, Bu6_Mirror, Bw12, Bw18, Bw24, Lr12, Bw6_1, Bw6_2, Lr24, CLast, CUnknown,
      Bw24_Mirror, Bw12_Mirror, Lr24_Mirror, Lr12_Mirror, Bw18_Mirror, Ln36_Mirror,
      Bypass, System, Mode12dB, Mode12dB_ZeroDegree, Mode12dB_Delta, Mode24dB, Mode24dB_AdjLinear,
      Mode24dB_Butterworth, Mode48dB, GLL, KF1, KF2, CNone = None,
   }

   public enum Cardioid
   {
      NotSpecified, None, On, C1, C2, C3, Mid, LowMid,
   }

   public enum Downfill
   {
      No, DF, ST_2W, LT_2WX, Yes3246, Yes3266,
   }

   public enum PoweredInput
   {
      None, NONE = None, DPDA, SRX, Maestro2Ampenabled,
   }

   public enum TuningDataStatus
   {
      Undefined, None, Clean, Dirty, UnpresetDirty, BoxesChanged, SettingChanged, Forced, SaveDrivePack, And,
   }

   public enum SmallboxModes
   {
      Passive, Biamped, TwoWay, SmallboxLow,
   }

   public enum SubwooferModes
   {
      Parallel, Separate, Discrete, None,
   }

   public enum LowFrequencyModes
   {
      SingleModel, MultipleModels, Discrete,
   }

   public enum VTX_V20Modes
   {
      ThreeWay, Active, ActiveMode = Active, AesInput1,
   }

   public enum BasicCircuitModes
   {
      Off, OneBox, TwoBox, ThreeBox, Top, Low, NP, EqOnly, OutputOnly, EqAndOutput, Custom, CustomCircuiting = Custom,
   }

   public enum HouseOrientation
   {
      Unspecified, Default, None, Left, Right, Center, Both, Horizontal, Diagonal, Down, Downstage, TopJoined,
      TopDeviceFacingDown, BottomDeviceFacingDown, RotatedLeftToYAxis, RotatedRightToYAxis,
   }

   public enum AddressDirection
   {
      Ascending, Descending,
   }
}
