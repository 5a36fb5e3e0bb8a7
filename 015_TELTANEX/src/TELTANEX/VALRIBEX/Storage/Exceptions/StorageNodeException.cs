using System;

namespace TELTANEX.VALRIBEX.Storage.Exceptions
{
   /// <summary>
   /// A device (node) could not be created: no product information for its class, or its device
   /// library failed. Carries what identifies the device and the library for the log.
   /// </summary>
   public class StorageNodeException : Exception
   {
      public StorageNodeException(string message)
         : base(message)
      {
      }

      public StorageNodeException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      public string NodeName { get; set; }
      public ushort NodeAddress { get; set; }
      public string ClassName { get; set; }
      public string ProductName { get; set; }
      public string DllName { get; set; }
   }
}
