namespace Storage.RackBuilder
{
   /// <summary>
   /// How the outputs of a virtual rack's amplifiers are wired to the speakers it drives: passive
   /// and bi-amped ways, subwoofer mixes, 2- and 4-channel amplifier layouts, and the power and
   /// pre-amplifier modes.
   /// </summary>
   public enum VRackOutputWiringModes
   {
      Unknown, AutoMatch12000, AutoMatch4x3500, Custom12000, Custom4x3500, OneWayPassive,
      OneWayPassivePlusSubsLeftRight, OneWayPassivePlusSubsMixed, OneWayPassivePlusSubsTopBottom,
      OneWayPassive_2CH, OneWayPassive_4CH, OneWayPlusSubs_4CH, PowerAmp_1AllHF, PowerAmp_1AllLF,
      PowerAmp_1B, PowerAmp_1BAltFirstOut, PowerAmp_1BFirstOut, PowerAmp_1BStackAltFirstOut,
      PowerAmp_1BStackFirstOut, PowerAmp_1HF, PowerAmp_1LF, PowerAmp_2F, PowerAmp_2HF, PowerAmp_2LF,
      PowerAmp_2Mixed, PowerAmp_4BAltFirstOut, PowerAmp_4BFirstOut, PowerAmp_4BStackAltFirstOut,
      PowerAmp_4BStackFirstOut, PowerAmp_4F, PowerAmp_4HF, PowerAmp_4LF, PowerAmp_Quad1AllHF,
      PowerAmp_Quad1AllLF, PowerAmp_Quad1HF, PowerAmp_Quad1LF, PowerAmp_Quad2HF, PowerAmp_Quad2LF,
      PreAmp_1B100, PreAmp_4B100, Subs, SubsAdapterRequired_4CH, SubsPlusOneWay_4CH,
      SubsPlusThreeWay, SubsPlusTwoWay_4CH, Subs_4CH, ThreeWay, ThreeWayPlusOneWay_4CH,
      ThreeWayPlusSubs, ThreeWayPlusSubsParallel_4CH, ThreeWayPlusSubs_4CH, ThreeWayPlusTwoWay,
      ThreeWayPlusTwoWay_4CH, ThreeWay_4CH, TwoWay, TwoWayPlusOneWay_4CH, TwoWayPlusSubsLeftRight,
      TwoWayPlusSubsTopBottom, TwoWayPlusSubs_4CH, TwoWay_4CH, VBandBySq2Ch, VBandBySq4Ch,
   }
}
