/*
 * Turns each typed table of the preset data set into a read/write adapter. The constructor reads a
 * fresh table for its name, columns and primary key and builds four SQL commands from them, all on
 * one shared connection. Fill runs the SELECT into a cleared table. Update lets the adapter run
 * INSERT, UPDATE or DELETE for each changed row, filling every parameter from that row by column
 * and row version. The classes at the end differ only in their table type.
 */
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Linq;

namespace Storage.Database.PresetsDatabaseDataSetTableAdapters
{
   /// <summary>
   /// Reads and writes one table of the preset database. The commands are built from the table's
   /// columns and key, with every value passed as a parameter.
   /// </summary>
   public abstract class PresetsTableAdapterBase<TTable> : Component where TTable : DataTable, new()
   {
      private readonly SqlCeDataAdapter _adapter = new SqlCeDataAdapter();

      protected PresetsTableAdapterBase()
      {
         // Created with no connection string. All four commands below hold this same connection
         // object, so whatever is set on Connection applies to every one of them.
         Connection = new SqlCeConnection();
         // An empty instance, used only to read the schema; the new() constraint allows it.
         TTable table = new TTable();
         string[] columns = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
         string[] key = table.PrimaryKey.Select(c => c.ColumnName).ToArray();
         // Rows are matched on the primary key alone: for a key of A and B this gives " WHERE A =
         // @Original_A AND B = @Original_B".
         string where = " WHERE " + string.Join(" AND ", key.Select(k => k + " = @Original_" + k));

         _adapter.SelectCommand = Command("SELECT " + string.Join(", ", columns) + " FROM " + table.TableName);
         // Every column is written, key columns included: with columns A and B on table T this is
         // "INSERT INTO T (A, B) VALUES (@A, @B)".
         _adapter.InsertCommand = Command("INSERT INTO " + table.TableName + " (" + string.Join(", ", columns) + ") VALUES (" +
                                          string.Join(", ", columns.Select(c => "@" + c)) + ")");
         _adapter.UpdateCommand = Command("UPDATE " + table.TableName + " SET " +
                                          string.Join(", ", columns.Select(c => c + " = @" + c)) + where);
         _adapter.DeleteCommand = Command("DELETE FROM " + table.TableName + where);
         foreach (string c in columns)
         {
            AddParameter(_adapter.InsertCommand, "@" + c, c, DataRowVersion.Current);
            // The UPDATE sets every column, key columns too, from the row's current values.
            AddParameter(_adapter.UpdateCommand, "@" + c, c, DataRowVersion.Current);
         }
         foreach (string k in key)
         {
            // Key parameters take the row's original values. A row whose key was edited is then
            // still found by its old key, and a deleted row, which has no current version, can
            // still be matched.
            AddParameter(_adapter.UpdateCommand, "@Original_" + k, k, DataRowVersion.Original);
            AddParameter(_adapter.DeleteCommand, "@Original_" + k, k, DataRowVersion.Original);
         }
      }

      public SqlCeConnection Connection { get; private set; }

      /// <summary>Clears the table and loads every row of the database table into it.</summary>
      public int Fill(TTable dataTable)
      {
         // Clearing first stops rows that are gone from the database from staying in the table.
         // The result is the number of rows loaded.
         dataTable.Clear();
         return _adapter.Fill(dataTable);
      }

      /// <summary>Writes the table's added, changed and deleted rows to the database.</summary>
      public int Update(TTable dataTable)
      {
         // Each row's RowState picks the command to run; the result is the count of rows written.
         return _adapter.Update(dataTable);
      }

      private SqlCeCommand Command(string text)
      {
         return new SqlCeCommand(text, Connection);
      }

      private static void AddParameter(DbCommand command, string name, string column, DataRowVersion version)
      {
         DbParameter p = command.CreateParameter();
         p.ParameterName = name;
         p.SourceColumn = column;
         p.SourceVersion = version;
         command.Parameters.Add(p);
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            // Disposing the adapter also disposes the shared Connection.
            _adapter.Dispose();
            Connection.Dispose();
         }
         base.Dispose(disposing);
      }
   }

   public class PresetsTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.PresetsDataTable> { }
   public class PresetsDrivePackTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.PresetsDrivePackDataTable> { }
   public class PresetsSubcompactTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.PresetsSubcompactDataTable> { }
   public class PresetsVTXTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.PresetsVTXDataTable> { }
   public class PresetIndirectionTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.PresetIndirectionDataTable> { }
   public class SVAddressesTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.SVAddressesDataTable> { }
   public class CountersTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.CountersDataTable> { }
   public class BlocksTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.BlocksDataTable> { }
   public class SVValues_ITech8KTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.SVValues_ITech8KDataTable> { }
   public class SVValues_DPDATableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.SVValues_DPDADataTable> { }
   public class SVValues_VTXTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.SVValues_VTXDataTable> { }
   public class SVValues_VertecTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.SVValues_VertecDataTable> { }
   public class SVValues_STXTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.SVValues_STXDataTable> { }
   public class SVValues_VRXTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.SVValues_VRXDataTable> { }
   public class SVValues_VTX_FTableAdapter : PresetsTableAdapterBase<PresetsDatabaseDataSet.SVValues_VTX_FDataTable> { }
}
