/*
 * Holds the preset database in memory as a typed DataSet. The constructor creates one instance of
 * each table class, adds it to Tables and keeps it in the matching property. Every table derives
 * from TypedTable, which builds its columns from name and type pairs, sets its primary key and
 * creates rows of its own row class through a factory delegate. Rows read their columns through
 * TypedRow.Get, which throws on DBNull, and the Add methods pass their arguments positionally, so
 * argument order must follow column order. The seven state variable value tables share one column
 * layout through SVValuesTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Storage.Database
{
   /// <summary>
   /// Typed data set of the preset database: the preset tables, their indirection, the state
   /// variable addresses and values per product family, the binary blocks and the counters that
   /// hold the next free index of each table.
   /// </summary>
   public class PresetsDatabaseDataSet : DataSet
   {
      /// <summary>
      /// Each assignment both stores the table in its property and adds it to Tables, so the
      /// property and the Tables entry are the same object. Table names must be unique within a
      /// DataSet, and adding a second table with a name already used throws DuplicateNameException;
      /// the names given by the table constructors here are all distinct.
      /// </summary>
      public PresetsDatabaseDataSet()
      {
         DataSetName = "PresetsDatabaseDataSet";
         Tables.Add(Presets = new PresetsDataTable());
         Tables.Add(PresetsDrivePack = new PresetsDrivePackDataTable());
         Tables.Add(PresetsSubcompact = new PresetsSubcompactDataTable());
         Tables.Add(PresetsVTX = new PresetsVTXDataTable());
         Tables.Add(PresetIndirection = new PresetIndirectionDataTable());
         Tables.Add(SVAddresses = new SVAddressesDataTable());
         Tables.Add(Counters = new CountersDataTable());
         Tables.Add(Blocks = new BlocksDataTable());
         Tables.Add(SVValues_ITech8K = new SVValues_ITech8KDataTable());
         Tables.Add(SVValues_DPDA = new SVValues_DPDADataTable());
         Tables.Add(SVValues_VTX = new SVValues_VTXDataTable());
         Tables.Add(SVValues_Vertec = new SVValues_VertecDataTable());
         Tables.Add(SVValues_STX = new SVValues_STXDataTable());
         Tables.Add(SVValues_VRX = new SVValues_VRXDataTable());
         Tables.Add(SVValues_VTX_F = new SVValues_VTX_FDataTable());
      }

      public PresetsDataTable Presets { get; private set; }
      public PresetsDrivePackDataTable PresetsDrivePack { get; private set; }
      public PresetsSubcompactDataTable PresetsSubcompact { get; private set; }
      public PresetsVTXDataTable PresetsVTX { get; private set; }
      public PresetIndirectionDataTable PresetIndirection { get; private set; }
      public SVAddressesDataTable SVAddresses { get; private set; }
      public CountersDataTable Counters { get; private set; }
      public BlocksDataTable Blocks { get; private set; }
      public SVValues_ITech8KDataTable SVValues_ITech8K { get; private set; }
      public SVValues_DPDADataTable SVValues_DPDA { get; private set; }
      public SVValues_VTXDataTable SVValues_VTX { get; private set; }
      public SVValues_VertecDataTable SVValues_Vertec { get; private set; }
      public SVValues_STXDataTable SVValues_STX { get; private set; }
      public SVValues_VRXDataTable SVValues_VRX { get; private set; }
      public SVValues_VTX_FDataTable SVValues_VTX_F { get; private set; }

      /// <summary>A table whose rows are of one typed row class; its key columns come first in the key list.</summary>
      public abstract class TypedTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
      {
         /// <summary>
         /// The row factory the base DataTable reaches through NewRowFromBuilder, so every row this
         /// table creates is a TRow.
         /// </summary>
         private readonly Func<DataRowBuilder, TRow> _newRow;

         /// <summary>
         /// The columns argument is a flat list of name and type pairs: ("PresetID", typeof(short),
         /// "PresetName", typeof(string)) gives two columns. An odd count makes columns[i + 1] fail
         /// with IndexOutOfRangeException, and a pair of the wrong kinds fails the casts with
         /// InvalidCastException.
         /// </summary>
         protected TypedTable(string name, Func<DataRowBuilder, TRow> newRow, string[] key, params object[] columns)
            : base(name)
         {
            _newRow = newRow;
            for (int i = 0; i < columns.Length; i += 2)
            {
               Columns.Add((string)columns[i], (Type)columns[i + 1]);
            }
            // Key names are resolved only after every column has been added, since a key column
            // must already be in Columns to be found. The primary key makes its columns unique and
            // non-null, so Rows.Add throws ConstraintException on a duplicate key and
            // NoNullAllowedException on a null key column.
            PrimaryKey = Array.ConvertAll(key, k => Columns[k]);
         }

         /// <summary>
         /// The values are positional, in column declaration order. Assigning ItemArray converts
         /// each value to its column's type and throws ArgumentException when one cannot be
         /// converted. Because the row joins Rows only after its values are set, the key
         /// constraints are checked once, on the finished row.
         /// </summary>
         protected TRow AddRow(params object[] values)
         {
            TRow row = (TRow)NewRow();
            row.ItemArray = values;
            Rows.Add(row);
            return row;
         }

         /// <summary>
         /// Overriding both GetRowType and NewRowFromBuilder makes the DataTable build TRow
         /// instances for any row it creates, so the casts in AddRow and GetEnumerator hold.
         /// </summary>
         protected override Type GetRowType() { return typeof(TRow); }
         protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return _newRow(builder); }

         /// <summary>
         /// Yields the rows lazily in the order of the Rows collection, cast to the typed row
         /// class.
         /// </summary>
         public IEnumerator<TRow> GetEnumerator()
         {
            foreach (DataRow row in Rows) yield return (TRow)row;
         }

         /// <summary>
         /// Lets the non-generic foreach and LINQ paths reach the typed enumerator.
         /// </summary>
         IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
      }

      public abstract class TypedRow : DataRow
      {
         protected TypedRow(DataRowBuilder builder) : base(builder) { }

         /// <summary>
         /// Unboxing with (T) needs the exact stored type, so T must be the column's declared type:
         /// reading a short column as Get&lt;int&gt; throws InvalidCastException. Every accessor
         /// below uses the type its column is declared with.
         /// </summary>
         protected T Get<T>(string column)
         {
            // A column name that the table does not have throws ArgumentException here, before the
            // DBNull check.
            object value = this[column];
            if (value is DBNull)
            {
               throw new StrongTypingException("The value for column '" + column + "' in table '" + Table.TableName + "' is DBNull.");
            }
            return (T)value;
         }
      }

      /// <summary>
      /// Keyed on PresetID alone, so each preset ID appears at most once in this table.
      /// </summary>
      public class PresetsDataTable : TypedTable<PresetsRow>
      {
         public PresetsDataTable()
            : base("Presets", b => new PresetsRow(b), new[] { "PresetID" },
                   "PresetID", typeof(short), "PresetName", typeof(string)) { }
      }

      public class PresetsRow : TypedRow
      {
         internal PresetsRow(DataRowBuilder builder) : base(builder) { }
      }

      public class PresetsSubcompactDataTable : TypedTable<PresetsSubcompactRow>
      {
         /// <summary>
         /// Keyed on DummyID, its last column, rather than on PresetID, so several rows may share a
         /// PresetID as long as their DummyID values differ.
         /// </summary>
         public PresetsSubcompactDataTable()
            : base("PresetsSubcompact", b => new PresetsSubcompactRow(b), new[] { "DummyID" },
                   "PresetID", typeof(short), "PresetName", typeof(string), "DummyID", typeof(short)) { }
      }

      public class PresetsSubcompactRow : TypedRow
      {
         internal PresetsSubcompactRow(DataRowBuilder builder) : base(builder) { }
      }

      public class PresetsDrivePackDataTable : TypedTable<PresetsDrivePackRow>
      {
         /// <summary>
         /// As in PresetsSubcompact, DummyID is the key and the last column, so PresetID may repeat
         /// here.
         /// </summary>
         public PresetsDrivePackDataTable()
            : base("PresetsDrivePack", b => new PresetsDrivePackRow(b), new[] { "DummyID" },
                   "PresetID", typeof(short), "SpeakerID", typeof(int), "SubID", typeof(int),
                   "ThrowID", typeof(byte), "CrossoverID", typeof(byte), "CardioidID", typeof(byte),
                   "BandpassID", typeof(byte), "VersionID", typeof(byte), "PresetName", typeof(string),
                   "DummyID", typeof(short)) { }

         /// <summary>
         /// The arguments reach AddRow in the table's column order; adding two rows with the same
         /// DummyID throws ConstraintException on the second one.
         /// </summary>
         public PresetsDrivePackRow AddPresetsDrivePackRow(short PresetID, int SpeakerID, int SubID, byte ThrowID,
                                                           byte CrossoverID, byte CardioidID, byte BandpassID,
                                                           byte VersionID, string PresetName, short DummyID)
         {
            return AddRow(PresetID, SpeakerID, SubID, ThrowID, CrossoverID, CardioidID, BandpassID, VersionID, PresetName, DummyID);
         }
      }

      public class PresetsDrivePackRow : TypedRow
      {
         internal PresetsDrivePackRow(DataRowBuilder builder) : base(builder) { }
         public short PresetID { get { return Get<short>("PresetID"); } }
         public int SpeakerID { get { return Get<int>("SpeakerID"); } }
         public int SubID { get { return Get<int>("SubID"); } }
         public byte ThrowID { get { return Get<byte>("ThrowID"); } }
         public byte CrossoverID { get { return Get<byte>("CrossoverID"); } }
         public byte CardioidID { get { return Get<byte>("CardioidID"); } }
         public byte BandpassID { get { return Get<byte>("BandpassID"); } }
         public byte VersionID { get { return Get<byte>("VersionID"); } }
         public string PresetName { get { return Get<string>("PresetName"); } }
      }

      public class PresetsVTXDataTable : TypedTable<PresetsVTXRow>
      {
         /// <summary>
         /// Keyed on DummyID, like the other preset tables apart from Presets; PresetID may repeat.
         /// </summary>
         public PresetsVTXDataTable()
            : base("PresetsVTX", b => new PresetsVTXRow(b), new[] { "DummyID" },
                   "PresetID", typeof(short), "AmpID", typeof(byte), "SpeakerID", typeof(int), "SubID", typeof(int),
                   "ThrowID", typeof(byte), "CrossoverID", typeof(byte), "CardioidID", typeof(byte),
                   "BandpassID", typeof(byte), "ChannelNumID", typeof(byte), "PresetName", typeof(string),
                   "SVDataTableID", typeof(byte), "DummyID", typeof(short)) { }

         /// <summary>
         /// The argument order follows the twelve columns as declared, with DummyID last.
         /// </summary>
         public PresetsVTXRow AddPresetsVTXRow(short PresetID, byte AmpID, int SpeakerID, int SubID, byte ThrowID,
                                               byte CrossoverID, byte CardioidID, byte BandpassID, byte ChannelNumID,
                                               string PresetName, byte SVDataTableID, short DummyID)
         {
            return AddRow(PresetID, AmpID, SpeakerID, SubID, ThrowID, CrossoverID, CardioidID, BandpassID, ChannelNumID,
                          PresetName, SVDataTableID, DummyID);
         }
      }

      public class PresetsVTXRow : TypedRow
      {
         internal PresetsVTXRow(DataRowBuilder builder) : base(builder) { }
         public short PresetID { get { return Get<short>("PresetID"); } }
         public byte AmpID { get { return Get<byte>("AmpID"); } }
         public int SpeakerID { get { return Get<int>("SpeakerID"); } }
         public int SubID { get { return Get<int>("SubID"); } }
         public byte ThrowID { get { return Get<byte>("ThrowID"); } }
         public byte CrossoverID { get { return Get<byte>("CrossoverID"); } }
         public byte CardioidID { get { return Get<byte>("CardioidID"); } }
         public byte BandpassID { get { return Get<byte>("BandpassID"); } }
         public byte ChannelNumID { get { return Get<byte>("ChannelNumID"); } }
         public string PresetName { get { return Get<string>("PresetName"); } }
         public byte SVDataTableID { get { return Get<byte>("SVDataTableID"); } }
      }

      public class PresetIndirectionDataTable : TypedTable<PresetIndirectionRow>
      {
         /// <summary>
         /// The key combines three columns in an order different from the column order. Uniqueness
         /// applies to the combination only: ("a", 1, 0) and ("a", 1, 1) may both exist, and
         /// PresetID, which is not part of the key, may repeat.
         /// </summary>
         public PresetIndirectionDataTable()
            : base("PresetIndirection", b => new PresetIndirectionRow(b), new[] { "PresetFile", "PresetNum", "ChannelNumID" },
                   "PresetID", typeof(short), "ChannelNumID", typeof(byte), "PresetFile", typeof(string),
                   "PresetNum", typeof(byte)) { }

         /// <summary>
         /// The arguments follow the column order (PresetID, ChannelNumID, PresetFile, PresetNum),
         /// not the key order.
         /// </summary>
         public PresetIndirectionRow AddPresetIndirectionRow(short PresetID, byte ChannelNumID, string PresetFile, byte PresetNum)
         {
            return AddRow(PresetID, ChannelNumID, PresetFile, PresetNum);
         }
      }

      public class PresetIndirectionRow : TypedRow
      {
         internal PresetIndirectionRow(DataRowBuilder builder) : base(builder) { }
         public short PresetID { get { return Get<short>("PresetID"); } }
         public byte ChannelNumID { get { return Get<byte>("ChannelNumID"); } }
         public string PresetFile { get { return Get<string>("PresetFile"); } }
         public byte PresetNum { get { return Get<byte>("PresetNum"); } }
      }

      public class SVAddressesDataTable : TypedTable<SVAddressesRow>
      {
         /// <summary>
         /// IDX, a short, is the key, so each index appears once.
         /// </summary>
         public SVAddressesDataTable()
            : base("SVAddresses", b => new SVAddressesRow(b), new[] { "IDX" },
                   "IDX", typeof(short), "ObjAddr", typeof(int), "SVID", typeof(short),
                   "DataType", typeof(byte), "ProcessType", typeof(byte)) { }

         public SVAddressesRow AddSVAddressesRow(short IDX, int ObjAddr, short SVID, byte DataType, byte ProcessType)
         {
            return AddRow(IDX, ObjAddr, SVID, DataType, ProcessType);
         }
      }

      public class SVAddressesRow : TypedRow
      {
         internal SVAddressesRow(DataRowBuilder builder) : base(builder) { }
         public short IDX { get { return Get<short>("IDX"); } }
         public int ObjAddr { get { return Get<int>("ObjAddr"); } }
         public short SVID { get { return Get<short>("SVID"); } }
         public byte DataType { get { return Get<byte>("DataType"); } }
         public byte ProcessType { get { return Get<byte>("ProcessType"); } }
      }

      public class CountersDataTable : TypedTable<CountersRow>
      {
         /// <summary>
         /// One row per TableID, its key; Counter holds that table's next free index.
         /// </summary>
         public CountersDataTable()
            : base("Counters", b => new CountersRow(b), new[] { "TableID" },
                   "TableID", typeof(int), "Counter", typeof(int)) { }
      }

      public class CountersRow : TypedRow
      {
         internal CountersRow(DataRowBuilder builder) : base(builder) { }
         public int TableID { get { return Get<int>("TableID"); } }
         /// <summary>
         /// The only settable accessor in the data set. It writes straight into the row, so the
         /// change goes through DataRow change tracking and the row's RowState becomes Modified
         /// when it was Unchanged.
         /// </summary>
         public int Counter { get { return Get<int>("Counter"); } set { this["Counter"] = value; } }
      }

      public class BlocksDataTable : TypedTable<BlocksRow>
      {
         /// <summary>
         /// DummyID is the key, so BlockID may repeat across rows; Block holds the raw bytes.
         /// </summary>
         public BlocksDataTable()
            : base("Blocks", b => new BlocksRow(b), new[] { "DummyID" },
                   "DummyID", typeof(short), "BlockID", typeof(short), "Block", typeof(byte[])) { }

         public BlocksRow AddBlocksRow(short DummyID, short BlockID, byte[] Block)
         {
            return AddRow(DummyID, BlockID, Block);
         }
      }

      public class BlocksRow : TypedRow
      {
         internal BlocksRow(DataRowBuilder builder) : base(builder) { }
         public short DummyID { get { return Get<short>("DummyID"); } }
         public short BlockID { get { return Get<short>("BlockID"); } }
         public byte[] Block { get { return Get<byte[]>("Block"); } }
      }

      /// <summary>The state variable values of one product family: a value (null for the default) per preset and address.</summary>
      public abstract class SVValuesTable<TRow> : TypedTable<TRow> where TRow : SVValuesRow
      {
         /// <summary>
         /// All seven state variable value tables share these four columns and are keyed on IDX,
         /// which is an int here. Reading Value from a row whose Value is DBNull throws
         /// StrongTypingException through Get, so callers check IsNull("Value") first.
         /// </summary>
         protected SVValuesTable(string name, Func<DataRowBuilder, TRow> newRow)
            : base(name, newRow, new[] { "IDX" },
                   "PresetID", typeof(short), "SVAddressID", typeof(short), "Value", typeof(string), "IDX", typeof(int)) { }
      }

      public abstract class SVValuesRow : TypedRow
      {
         protected SVValuesRow(DataRowBuilder builder) : base(builder) { }
         public short PresetID { get { return Get<short>("PresetID"); } }
         public short SVAddressID { get { return Get<short>("SVAddressID"); } }
         public string Value { get { return Get<string>("Value"); } }
      }

      public class SVValues_ITech8KDataTable : SVValuesTable<SVValues_ITech8KRow>
      {
         /// <summary>
         /// The family tables differ only in their table name and their row class, and the distinct
         /// names keep them apart in Tables.
         /// </summary>
         public SVValues_ITech8KDataTable() : base("SVValues_ITech8K", b => new SVValues_ITech8KRow(b)) { }
      }

      public class SVValues_ITech8KRow : SVValuesRow { internal SVValues_ITech8KRow(DataRowBuilder builder) : base(builder) { } }

      public class SVValues_DPDADataTable : SVValuesTable<SVValues_DPDARow>
      {
         public SVValues_DPDADataTable() : base("SVValues_DPDA", b => new SVValues_DPDARow(b)) { }
         /// <summary>
         /// The arguments follow the shared column order: PresetID, SVAddressID, Value, IDX.
         /// </summary>
         public SVValues_DPDARow AddSVValues_DPDARow(short PresetID, short SVAddressID, string Value, int IDX) { return AddRow(PresetID, SVAddressID, Value, IDX); }
      }

      public class SVValues_DPDARow : SVValuesRow { internal SVValues_DPDARow(DataRowBuilder builder) : base(builder) { } }

      public class SVValues_VTXDataTable : SVValuesTable<SVValues_VTXRow>
      {
         public SVValues_VTXDataTable() : base("SVValues_VTX", b => new SVValues_VTXRow(b)) { }
         /// <summary>
         /// Same shared column order as the other family Add methods; a repeated IDX throws
         /// ConstraintException.
         /// </summary>
         public SVValues_VTXRow AddSVValues_VTXRow(short PresetID, short SVAddressID, string Value, int IDX) { return AddRow(PresetID, SVAddressID, Value, IDX); }
      }

      public class SVValues_VTXRow : SVValuesRow { internal SVValues_VTXRow(DataRowBuilder builder) : base(builder) { } }

      public class SVValues_VertecDataTable : SVValuesTable<SVValues_VertecRow>
      {
         public SVValues_VertecDataTable() : base("SVValues_Vertec", b => new SVValues_VertecRow(b)) { }
         public SVValues_VertecRow AddSVValues_VertecRow(short PresetID, short SVAddressID, string Value, int IDX) { return AddRow(PresetID, SVAddressID, Value, IDX); }
      }

      public class SVValues_VertecRow : SVValuesRow { internal SVValues_VertecRow(DataRowBuilder builder) : base(builder) { } }

      public class SVValues_STXDataTable : SVValuesTable<SVValues_STXRow>
      {
         public SVValues_STXDataTable() : base("SVValues_STX", b => new SVValues_STXRow(b)) { }
      }

      public class SVValues_STXRow : SVValuesRow { internal SVValues_STXRow(DataRowBuilder builder) : base(builder) { } }

      public class SVValues_VRXDataTable : SVValuesTable<SVValues_VRXRow>
      {
         public SVValues_VRXDataTable() : base("SVValues_VRX", b => new SVValues_VRXRow(b)) { }
         /// <summary>
         /// Same shared column order as the other family Add methods; a repeated IDX throws
         /// ConstraintException.
         /// </summary>
         public SVValues_VRXRow AddSVValues_VRXRow(short PresetID, short SVAddressID, string Value, int IDX) { return AddRow(PresetID, SVAddressID, Value, IDX); }
      }

      public class SVValues_VRXRow : SVValuesRow { internal SVValues_VRXRow(DataRowBuilder builder) : base(builder) { } }

      public class SVValues_VTX_FDataTable : SVValuesTable<SVValues_VTX_FRow>
      {
         public SVValues_VTX_FDataTable() : base("SVValues_VTX_F", b => new SVValues_VTX_FRow(b)) { }
         /// <summary>
         /// Same shared column order as the other family Add methods; a repeated IDX throws
         /// ConstraintException.
         /// </summary>
         public SVValues_VTX_FRow AddSVValues_VTX_FRow(short PresetID, short SVAddressID, string Value, int IDX) { return AddRow(PresetID, SVAddressID, Value, IDX); }
      }

      public class SVValues_VTX_FRow : SVValuesRow { internal SVValues_VTX_FRow(DataRowBuilder builder) : base(builder) { } }
   }
}
