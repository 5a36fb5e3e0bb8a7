namespace Foundation.Interfaces
{
   /// <summary>
   /// Indicates the command processor can provide details about a command.  Must be combined with INumberedObject.
   /// </summary>
   public interface IProvideAdditionalSVInfo
   {
      /// <summary>
      /// Readable details about a state variable command.
      /// </summary>
      string FormattedSVInfo { get; }
   }
}
