namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
   /// <summary>
   /// Converts enum values to and from their display descriptions, remembering each conversion.
   /// </summary>
   public interface IEnumDescConverterCache
   {
      EnumType StringToEnum<EnumType>(string descr);
      string EnumToString<EnumType>(object value);
   }
}
