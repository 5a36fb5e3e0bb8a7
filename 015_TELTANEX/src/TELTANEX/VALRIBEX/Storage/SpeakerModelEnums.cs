namespace TELTANEX.VALRIBEX.Storage
{
   /// <summary>
   /// The speaker models a SpeakerModel parses from a product name (the member name is the name
   /// with "-" written "_"). The value is packed above the powered input in SpeakerModel's hash,
   /// which the preset database stores as the speaker and sub IDs, so members are only appended.
   /// </summary>
   public enum Model
   {
      NONE,
      VT4880, VT4880A, VT4881A, VT4882, VT4883, VT4886, VT4887, VT4887A, VT4888, VT4889, VT4889_M4,
      VTX_V20, VTX_V25, VTX_V25_CS, VTX_V25_II, VTX_V25_II_CS, VTX_G28, VTX_S25, VTX_S28,
      VTX_F12, VTX_F15, VTX_F18S, VTX_M20, VTX_M22,
      VRX915M, VRX915S, VRX918S, VRX928LA, VRX932LA_1,
      CSX_F35_64, CSX_F35_95,
      SRX812P, SRX815P, SRX835P, SRX818SP, SRX828SP,
      VPP100,
      // Series names the preset sending compares a speaker with.
      F_SERIES, CS_SERIES, VTX_A, VTX_F, VERTEC,
      Empty = NONE,
      Invalid = NONE,
   }

   /// <summary>The series a speaker model belongs to.</summary>
   public enum Family
   {
      NONE, VerTec, DPDA, VTX_V, VTX_F, VTX_M, VRX, CSX, SRX, ArrayLACH,
   }
}
