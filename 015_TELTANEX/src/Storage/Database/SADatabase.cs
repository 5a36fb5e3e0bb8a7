using System.Data.SqlServerCe;
using System.IO;
using System.Windows.Forms;

namespace Storage.Database
{
   /// <summary>
   /// Singleton that holds the connection to the array lookup table database (SADatabase.sdf in
   /// the Database folder beside the program); DestroyInstance closes it when the shell shuts down.
   /// </summary>
   public class SADatabase
   {
      private static SADatabase _instance;
      private static readonly object _lockObj = new object();
      private readonly SqlCeConnection _connection;

      private SADatabase()
      {
         _connection = new SqlCeConnection("Data Source=" + Path.Combine(Application.StartupPath, @"Database\SADatabase.sdf"));
      }

      public static SADatabase Instance
      {
         get
         {
            lock (_lockObj)
            {
               return _instance ?? (_instance = new SADatabase());
            }
         }
      }

      public static void DestroyInstance()
      {
         lock (_lockObj)
         {
            if (_instance != null)
            {
               _instance._connection.Dispose();
               _instance = null;
            }
         }
      }
   }
}
