// Stand-in for System.Data.SqlServerCe (SQL Server Compact), which no package registry serves.
// Each class hands its work on to SQLite through Mono.Data.Sqlite (part of mono-complete, using the
// system libsqlite3). A database file that does not exist yet is created from the schema script
// beside it (same name, ".sql").
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
   public sealed class SqlCeConnection : DbConnection
   {
      private const string ProviderType =
         "Mono.Data.Sqlite.SqliteFactory, Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";

      private static DbProviderFactory _factory;
      private string _connectionString = string.Empty;

      internal readonly DbConnection Inner;

      internal static DbProviderFactory Factory
      {
         get
         {
            if (_factory == null)
            {
               Type type = Type.GetType(ProviderType, true);
               _factory = (DbProviderFactory)type.GetField("Instance").GetValue(null);
            }
            return _factory;
         }
      }

      public SqlCeConnection()
      {
         Inner = Factory.CreateConnection();
      }

      public SqlCeConnection(string connectionString) : this()
      {
         ConnectionString = connectionString;
      }

      public override string ConnectionString
      {
         get { return _connectionString; }
         set { _connectionString = value ?? string.Empty; }
      }

      /// <summary>The file named by "Data Source", with Windows separators made local.</summary>
      internal string DataSourcePath
      {
         get
         {
            Match m = Regex.Match(_connectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.Trim().Replace('\\', Path.DirectorySeparatorChar) : string.Empty;
         }
      }

      /// <summary>
      /// SQL Server Compact's Open fails when the database file does not exist. Here SQLite creates
      /// the file instead, and when a same-named ".sql" file sits beside it, that script runs once
      /// to build the schema. Only "Data Source" is read from the connection string; other keywords
      /// are dropped.
      /// </summary>
      public override void Open()
      {
         string path = DataSourcePath;
         bool create = !File.Exists(path);
         Inner.ConnectionString = "Data Source=" + path;
         Inner.Open();
         string schema = Path.ChangeExtension(path, ".sql");
         if (create && File.Exists(schema))
         {
            using (DbCommand cmd = Inner.CreateCommand())
            {
               cmd.CommandText = File.ReadAllText(schema);
               cmd.ExecuteNonQuery();
            }
         }
      }

      public override void Close() { Inner.Close(); }
      public override string Database { get { return Inner.Database; } }
      public override string DataSource { get { return DataSourcePath; } }
      /// <summary>
      /// Reports the SQLite engine's version, not a SQL Server Compact one.
      /// </summary>
      public override string ServerVersion { get { return Inner.ServerVersion; } }
      public override ConnectionState State { get { return Inner.State; } }
      public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
      protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Inner.BeginTransaction(isolationLevel); }
      protected override DbCommand CreateDbCommand() { return new SqlCeCommand(null, this); }

      protected override void Dispose(bool disposing)
      {
         if (disposing) Inner.Dispose();
         base.Dispose(disposing);
      }
   }

   public sealed class SqlCeCommand : DbCommand
   {
      private readonly DbCommand _inner = SqlCeConnection.Factory.CreateCommand();
      private SqlCeConnection _connection;

      public SqlCeCommand() { }

      public SqlCeCommand(string commandText, SqlCeConnection connection)
      {
         CommandText = commandText;
         Connection = connection;
      }

      public new SqlCeConnection Connection
      {
         get { return _connection; }
         set { _connection = value; _inner.Connection = value == null ? null : value.Inner; }
      }

      protected override DbConnection DbConnection
      {
         get { return Connection; }
         set { Connection = (SqlCeConnection)value; }
      }

      public override string CommandText { get { return _inner.CommandText; } set { _inner.CommandText = value; } }
      public override int CommandTimeout { get { return _inner.CommandTimeout; } set { _inner.CommandTimeout = value; } }
      public override CommandType CommandType { get { return _inner.CommandType; } set { _inner.CommandType = value; } }
      public override bool DesignTimeVisible { get; set; }
      public override UpdateRowSource UpdatedRowSource { get { return _inner.UpdatedRowSource; } set { _inner.UpdatedRowSource = value; } }
      protected override DbParameterCollection DbParameterCollection { get { return _inner.Parameters; } }
      protected override DbTransaction DbTransaction { get { return _inner.Transaction; } set { _inner.Transaction = value; } }

      public override void Cancel() { _inner.Cancel(); }
      public override int ExecuteNonQuery() { return _inner.ExecuteNonQuery(); }
      public override object ExecuteScalar() { return _inner.ExecuteScalar(); }
      public override void Prepare() { _inner.Prepare(); }
      protected override DbParameter CreateDbParameter() { return _inner.CreateParameter(); }
      protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return _inner.ExecuteReader(behavior); }

      protected override void Dispose(bool disposing)
      {
         if (disposing) _inner.Dispose();
         base.Dispose(disposing);
      }
   }

   /// <summary>
   /// Empty here, so it lacks the real class's constructors and its SqlCeCommand-typed command
   /// properties.
   /// </summary>
   public sealed class SqlCeDataAdapter : DbDataAdapter
   {
   }
}
