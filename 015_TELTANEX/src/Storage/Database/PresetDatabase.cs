/*
 * Lazily created singleton holding one typed data set and a table adapter per table, all pointed
 * at a SQL Server Compact file under the application's startup folder. The constructor sets every
 * adapter's connection string, then fills nine tables at once. The other value tables are loaded
 * on demand by their Fill methods, which query only while their table is empty. DestroyInstance
 * disposes the data set and every adapter and clears the singleton, so the next Instance read
 * builds and reloads everything from the file.
 */
using System.IO;
using Storage.Database.PresetsDatabaseDataSetTableAdapters;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace Storage.Database
{
   public class PresetDatabase
   {
      private static PresetDatabase _instance = null;
      private static bool _isLoaded = false;
      public static PresetDatabase Instance
      {
         get
         {
            // The constructor runs inside this lock, so concurrent first callers create only one
            // instance, and a second caller waits until the whole fill has finished.
            lock (_lockObj)
            {
               // If the constructor throws, _instance stays null and the next Instance read tries
               // the whole load again.
               if (_instance == null)
               {
                  _instance = new PresetDatabase();
               }
               return _instance;
            }
         }
      }

      /// <summary>
      /// Single data set shared by all adapters; every Fill call loads rows into one of its tables.
      /// </summary>
      private PresetsDatabaseDataSet _ds = null;
      private PresetsTableAdapter _presetsAdapter = null;
      private PresetsDrivePackTableAdapter _presetsDrivePackAdapter = null;
      private PresetsSubcompactTableAdapter _presetsSubcompactAdapter = null;
      private PresetsVTXTableAdapter _presetsVTXAdapter = null;
      private PresetIndirectionTableAdapter _presetIndirectionAdapter = null;
      private SVAddressesTableAdapter _svAddressesTableAdapter = null;
      private CountersTableAdapter _countersAdapter = null;
      private BlocksTableAdapter _blocksAdapter = null;
      private SVValues_ITech8KTableAdapter _svValues_ITech8K_TableAdapter = null;
      private SVValues_DPDATableAdapter _svValues_DPDA_TableAdapter = null;
      private SVValues_VTXTableAdapter _svValues_VTX_TableAdapter = null;
      private SVValues_VertecTableAdapter _svValues_Vertec_TableAdapter = null;
      private SVValues_STXTableAdapter _svValues_STX_TableAdapter = null;
      private SVValues_VRXTableAdapter _svValues_VRX_TableAdapter = null;
      private SVValues_VTX_FTableAdapter _svValues_VTX_F_TableAdapter = null;

      private static object _lockObj = new object();
      /// <summary>
      /// Order matters: adapters must exist before SetConnectionString reaches them through the
      /// properties, and connection strings must be set before FillDataset opens any connection.
      /// </summary>
      private PresetDatabase()
      {
         _ds = new PresetsDatabaseDataSet();

         _presetsAdapter = new PresetsTableAdapter();
         _presetsDrivePackAdapter = new PresetsDrivePackTableAdapter();
         _presetsSubcompactAdapter = new PresetsSubcompactTableAdapter();
         _presetsVTXAdapter = new PresetsVTXTableAdapter();
         _presetIndirectionAdapter = new PresetIndirectionTableAdapter();
         _svAddressesTableAdapter = new SVAddressesTableAdapter();
         _countersAdapter = new CountersTableAdapter();
         _blocksAdapter = new BlocksTableAdapter();
         _svValues_ITech8K_TableAdapter = new SVValues_ITech8KTableAdapter();
         _svValues_DPDA_TableAdapter = new SVValues_DPDATableAdapter();
         _svValues_VTX_TableAdapter = new SVValues_VTXTableAdapter();
         _svValues_Vertec_TableAdapter = new SVValues_VertecTableAdapter();
         _svValues_STX_TableAdapter = new SVValues_STXTableAdapter();
         _svValues_VRX_TableAdapter = new SVValues_VRXTableAdapter();
         _svValues_VTX_F_TableAdapter = new SVValues_VTX_FTableAdapter();

         // set connection strings
         string startupPath = Application.StartupPath;
         // For a startup path of C:\App this gives C:\App\Database\PresetsDatabase.sdf, and the
         // connection string becomes "Data Source=C:\App\Database\PresetsDatabase.sdf".
         string dbPath = Path.Combine(startupPath, @"Database\PresetsDatabase.sdf");
         string connectionString = "Data Source=" + dbPath;
         SetConnectionString(connectionString);
         FillDataset();

         // Reached only after every eager fill has returned, so IsLoaded stays false if loading
         // throws.
         _isLoaded = true;
      }

      /// <summary>
      /// Runs without taking _lockObj; after it returns, the next Instance read constructs a new
      /// object and queries the file again.
      /// </summary>
      public static void DestroyInstance()
      {
         if (_instance != null)
         {
            _instance.Dispose();
            _instance = null;
         }
      }

      /// <summary>
      /// Called only from DestroyInstance; releases the data set and all fifteen adapters.
      /// </summary>
      private void Dispose()
      {
         _ds.Dispose();

         _presetsAdapter.Dispose();
         _presetsDrivePackAdapter.Dispose();
         _presetsSubcompactAdapter.Dispose();
         _presetsVTXAdapter.Dispose();
         _presetIndirectionAdapter.Dispose();
         _svAddressesTableAdapter.Dispose();
         _countersAdapter.Dispose();
         _blocksAdapter.Dispose();
         _svValues_ITech8K_TableAdapter.Dispose();
         _svValues_DPDA_TableAdapter.Dispose();
         _svValues_VTX_TableAdapter.Dispose();
         _svValues_Vertec_TableAdapter.Dispose();
         _svValues_STX_TableAdapter.Dispose();
         _svValues_VRX_TableAdapter.Dispose();
         _svValues_VTX_F_TableAdapter.Dispose();
      }

      public static bool IsLoaded
      {
         get
         {
            // Uses the same lock as Instance, so while another thread is constructing the
            // singleton this read blocks until construction ends.
            lock (_lockObj)
            {
               return _isLoaded;
            }
         }
      }

      public PresetsDatabaseDataSet DataSet
      {
         get
         {
            return this._ds;
         }
      }

      public PresetsTableAdapter PresetTableAdapter
      {
         get
         {
            return _presetsAdapter;
         }
      }

      public PresetsDrivePackTableAdapter PresetDrivePackTableAdapter
      {
         get
         {
            return _presetsDrivePackAdapter;
         }
      }

      public PresetsSubcompactTableAdapter PresetsSubcompactTableAdapter
      {
         get
         {
            return _presetsSubcompactAdapter;
         }
      }

      public PresetsVTXTableAdapter PresetVTXTableAdapter
      {
         get
         {
            return _presetsVTXAdapter;
         }
      }

      public PresetIndirectionTableAdapter PresetIndirectionTableAdapter
      {
         get
         {
            return _presetIndirectionAdapter;
         }
      }

      public SVAddressesTableAdapter SVAddressesTableAdapter
      {
         get
         {
            return _svAddressesTableAdapter;
         }
      }

      public CountersTableAdapter CountersTableAdapter
      {
         get
         {
            return _countersAdapter;
         }
      }

      public BlocksTableAdapter BlocksTableAdapter
      {
         get
         {
            return _blocksAdapter;
         }
      }

      public void SVValues_ITech8KTableAdapterFill()
      {
         // A non-empty table is never refilled, so repeated calls neither reload nor duplicate
         // rows; a table with no rows in the file is queried again on every call.
         if (!_ds.SVValues_ITech8K.Any())
         {
            _svValues_ITech8K_TableAdapter.Fill(_ds.SVValues_ITech8K);
         }
      }

      public SVValues_ITech8KTableAdapter SVValues_ITech8KTableAdapter
      {
         get
         {
            return _svValues_ITech8K_TableAdapter;
         }
      }

      public void SVValues_DPDATableAdapterFill()
      {
         if (!_ds.SVValues_DPDA.Any())
         {
            _svValues_DPDA_TableAdapter.Fill(_ds.SVValues_DPDA);
         }
      }

      public SVValues_DPDATableAdapter SVValues_DPDATableAdapter
      {
         get
         {
            return _svValues_DPDA_TableAdapter;
         }
      }

      public void SVValues_VTXTableAdapterFill()
      {
         // SVValues_VTX is already filled by FillDataset, so this normally does nothing unless
         // that table came back empty.
         if (!_ds.SVValues_VTX.Any())
         {
            _svValues_VTX_TableAdapter.Fill(_ds.SVValues_VTX);
         }
      }

      public SVValues_VTXTableAdapter SVValues_VTXTableAdapter
      {
         get
         {
            return _svValues_VTX_TableAdapter;
         }
      }

      public void SVValues_VertecTableAdapterFill()
      {
         if (!_ds.SVValues_Vertec.Any())
         {
            _svValues_Vertec_TableAdapter.Fill(_ds.SVValues_Vertec);
         }
      }

      public SVValues_VertecTableAdapter SVValues_VertecTableAdapter
      {
         get
         {
            return _svValues_Vertec_TableAdapter;
         }
      }

      public void SVValues_STXTableAdapterFill()
      {
         if (!_ds.SVValues_STX.Any())
         {
            _svValues_STX_TableAdapter.Fill(_ds.SVValues_STX);
         }
      }

      public SVValues_STXTableAdapter SVValues_STXTableAdapter
      {
         get
         {
            return _svValues_STX_TableAdapter;
         }
      }

      public void SVValues_VRXTableAdapterFill()
      {
         if (!_ds.SVValues_VRX.Any())
         {
            _svValues_VRX_TableAdapter.Fill(_ds.SVValues_VRX);
         }
      }

      public SVValues_VRXTableAdapter SVValues_VRXTableAdapter
      {
         get
         {
            return _svValues_VRX_TableAdapter;
         }
      }

      public void SVValues_VTX_FTableAdapterFill()
      {
         if (!_ds.SVValues_VTX_F.Any())
         {
            _svValues_VTX_F_TableAdapter.Fill(_ds.SVValues_VTX_F);
         }
      }

      public SVValues_VTX_FTableAdapter SVValues_VTX_FTableAdapter
      {
         get
         {
            return _svValues_VTX_F_TableAdapter;
         }
      }

      /// <summary>
      /// Each adapter has its own connection object, so every one must receive the string
      /// separately; this is reached through the public properties.
      /// </summary>
      private void SetConnectionString(string connectionString)
      {
         PresetTableAdapter.Connection.ConnectionString = connectionString;
         PresetDrivePackTableAdapter.Connection.ConnectionString = connectionString;
         PresetsSubcompactTableAdapter.Connection.ConnectionString = connectionString;
         PresetVTXTableAdapter.Connection.ConnectionString = connectionString;
         PresetIndirectionTableAdapter.Connection.ConnectionString = connectionString;
         SVAddressesTableAdapter.Connection.ConnectionString = connectionString;
         CountersTableAdapter.Connection.ConnectionString = connectionString;
         BlocksTableAdapter.Connection.ConnectionString = connectionString;
         SVValues_ITech8KTableAdapter.Connection.ConnectionString = connectionString;
         SVValues_DPDATableAdapter.Connection.ConnectionString = connectionString;
         SVValues_VTXTableAdapter.Connection.ConnectionString = connectionString;
         SVValues_VertecTableAdapter.Connection.ConnectionString = connectionString;
         SVValues_STXTableAdapter.Connection.ConnectionString = connectionString;
         SVValues_VRXTableAdapter.Connection.ConnectionString = connectionString;
         SVValues_VTX_FTableAdapter.Connection.ConnectionString = connectionString;
      }

      /// <summary>
      /// Loads nine tables up front; the ITech8K, DPDA, Vertec, STX, VRX and VTX_F value tables
      /// stay empty until their own Fill method is called.
      /// </summary>
      private void FillDataset()
      {
         _presetsAdapter.Fill(_ds.Presets);
         _presetsDrivePackAdapter.Fill(_ds.PresetsDrivePack);
         _presetsSubcompactAdapter.Fill(_ds.PresetsSubcompact);
         _presetsVTXAdapter.Fill(_ds.PresetsVTX);
         _presetIndirectionAdapter.Fill(_ds.PresetIndirection);
         _svAddressesTableAdapter.Fill(_ds.SVAddresses);
         _countersAdapter.Fill(_ds.Counters);
         _blocksAdapter.Fill(_ds.Blocks);
         _svValues_VTX_TableAdapter.Fill(_ds.SVValues_VTX);
      }
   }
}
