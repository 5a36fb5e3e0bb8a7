using System;

namespace TELTANEX.VALRIBEX.Networking
{
   /// <summary>
   /// A network operation failed, such as a connection to a proxy; reported with the result.
   /// </summary>
   public class NetworkException : Exception
   {
      public NetworkException(string message)
         : base(message)
      {
      }

      public NetworkException(string message, Exception innerException)
         : base(message, innerException)
      {
      }
   }
}
