// Replacement for the Jet OLE DB provider (Access .mdb files), which Mono does not implement and no
// registry serves. Only the members the web services call; the real work is handed to SQLite
// through Mono.Data.Sqlite. The Data Source's file name (userid.mdb, QA.mdb, ...) is opened in the
// folder that the environment variable INETPUB names, which stands for C:\InetPub.
namespace System.Data.OleDb
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.Common;
	using System.IO;
	using System.Text.RegularExpressions;
	using Mono.Data.Sqlite;

	public enum OleDbType { Binary, Boolean, Date, Integer, LongVarBinary, LongVarWChar, VarBinary, VarChar, VarWChar }

	public sealed class OleDbConnection : DbConnection
	{
		internal readonly SqliteConnection Sqlite;

		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
			string file = (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["Data Source"];
			file = Path.Combine(Environment.GetEnvironmentVariable("INETPUB"), file.Substring(file.LastIndexOf('\\') + 1));
			Sqlite = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
		}

		public override string ConnectionString { get; set; }
		public override string Database => "";
		public override string DataSource => Sqlite.DataSource;
		public override string ServerVersion => Sqlite.ServerVersion;
		public override ConnectionState State => Sqlite.State;
		public override void ChangeDatabase(string databaseName) => Sqlite.ChangeDatabase(databaseName);
		public override void Open() => Sqlite.Open();
		public override void Close() => Sqlite.Close();
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Sqlite.BeginTransaction(isolationLevel);
		protected override DbCommand CreateDbCommand() => new OleDbCommand(null, this);
	}

	public sealed class OleDbCommand : DbCommand
	{
		OleDbConnection connection;
		readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

		public OleDbCommand(string cmdText, OleDbConnection connection)
		{
			CommandText = cmdText;
			this.connection = connection;
		}

		public override string CommandText { get; set; }
		/// <summary>
		/// CommandTimeout starts at 0 rather than OleDb's 30 seconds, and it is never passed on to
		/// SQLite.
		/// </summary>
		public override int CommandTimeout { get; set; }
		/// <summary>
		/// CommandType starts at 0, which is not CommandType.Text as in System.Data.OleDb, and
		/// nothing reads it: the text always runs as SQL.
		/// </summary>
		public override CommandType CommandType { get; set; }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		protected override DbConnection DbConnection { get => connection; set => connection = (OleDbConnection)value; }
		protected override DbParameterCollection DbParameterCollection => parameters;
		protected override DbTransaction DbTransaction { get; set; }
		public new OleDbParameterCollection Parameters => parameters;
		/// <summary>
		/// Cancel and Prepare do nothing here, unlike OleDb, where Prepare readies the command on
		/// the provider.
		/// </summary>
		public override void Cancel() { }
		public override void Prepare() { }
		protected override DbParameter CreateDbParameter() => new OleDbParameter();
		// Each SQLite command is disposed when it is done, so that closing the connection closes its file.
		public override int ExecuteNonQuery() { using (SqliteCommand command = ToSqlite()) return command.ExecuteNonQuery(); }
		public override object ExecuteScalar() { using (SqliteCommand command = ToSqlite()) return command.ExecuteScalar(); }
		// As in Jet, INSERT, UPDATE and DELETE run through a reader too.
		public new OleDbDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);
		public new OleDbDataReader ExecuteReader(CommandBehavior behavior) { SqliteCommand command = ToSqlite(); return new OleDbDataReader(command.ExecuteReader(behavior), command); }
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

		// Jet binds parameters by position, whatever their names: each ? or @name mark takes the next one.
		SqliteCommand ToSqlite()
		{
			SqliteCommand command = new SqliteCommand(Regex.Replace(CommandText, @"@\w+", "?"), connection.Sqlite);
			foreach (OleDbParameter parameter in parameters)
				command.Parameters.Add(new SqliteParameter { Value = parameter.Value });
			return command;
		}
	}

	public sealed class OleDbDataAdapter : DbDataAdapter
	{
		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
		}

		public new OleDbCommand SelectCommand { get => (OleDbCommand)base.SelectCommand; set => base.SelectCommand = value; }
		public new OleDbCommand UpdateCommand { get => (OleDbCommand)base.UpdateCommand; set => base.UpdateCommand = value; }
	}

	public sealed class OleDbParameter : DbParameter
	{
		public OleDbParameter() { }
		// SQLite takes its type from the value, so the OLE DB type is not kept.
		public OleDbParameter(string name, OleDbType dataType) { ParameterName = name; }

		public override DbType DbType { get; set; }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override object Value { get; set; }
		/// <summary>
		/// DbType is stored but never used, and ResetDbType does nothing, whereas in OleDb it makes
		/// the type follow the value again.
		/// </summary>
		public override void ResetDbType() { }
	}

	public sealed class OleDbParameterCollection : DbParameterCollection
	{
		readonly List<OleDbParameter> items = new List<OleDbParameter>();

		public OleDbParameter Add(OleDbParameter value) { items.Add(value); return value; }
		public OleDbParameter Add(string name, OleDbType dataType) => Add(new OleDbParameter(name, dataType));
		public OleDbParameter Add(string name, OleDbType dataType, int size, string sourceColumn) => Add(new OleDbParameter(name, dataType) { Size = size, SourceColumn = sourceColumn });
		public OleDbParameter AddWithValue(string name, object value) => Add(new OleDbParameter { ParameterName = name, Value = value });
		public override int Add(object value) { Add((OleDbParameter)value); return items.Count - 1; }
		public override void AddRange(Array values) { foreach (object value in values) Add(value); }
		public override void Clear() => items.Clear();
		public override bool Contains(object value) => items.Contains((OleDbParameter)value);
		public override bool Contains(string value) => IndexOf(value) >= 0;
		public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
		public override int Count => items.Count;
		public override IEnumerator GetEnumerator() => items.GetEnumerator();
		protected override DbParameter GetParameter(int index) => items[index];
		protected override DbParameter GetParameter(string parameterName) => items[IndexOf(parameterName)];
		public override int IndexOf(object value) => items.IndexOf((OleDbParameter)value);
		public override int IndexOf(string parameterName) => items.FindIndex(p => p.ParameterName == parameterName);
		public override void Insert(int index, object value) => items.Insert(index, (OleDbParameter)value);
		public override bool IsFixedSize => false;
		public override bool IsReadOnly => false;
		public override bool IsSynchronized => false;
		public override object SyncRoot => items;
		public override void Remove(object value) => items.Remove((OleDbParameter)value);
		public override void RemoveAt(int index) => items.RemoveAt(index);
		public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));
		protected override void SetParameter(int index, DbParameter value) => items[index] = (OleDbParameter)value;
		protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = (OleDbParameter)value;
	}

	public sealed class OleDbDataReader : DbDataReader
	{
		readonly DbDataReader reader;
		readonly SqliteCommand command;

		internal OleDbDataReader(DbDataReader reader, SqliteCommand command) { this.reader = reader; this.command = command; }

		// Jet's integers are 32-bit and the code casts (int)row[i]: SQLite's 64-bit columns fill as Int32.
		public override Type GetFieldType(int i) { Type type = reader.GetFieldType(i); return type == typeof(long) ? typeof(int) : type; }
		public override int GetInt32(int i) => reader.GetInt32(i);
		public override object GetValue(int i) => reader.GetValue(i);
		public override int GetValues(object[] values) => reader.GetValues(values);
		public override object this[int i] => GetValue(i);
		public override object this[string name] => GetValue(GetOrdinal(name));
		public override bool GetBoolean(int i) => reader.GetBoolean(i);
		public override byte GetByte(int i) => reader.GetByte(i);
		public override char GetChar(int i) => reader.GetChar(i);
		public override DateTime GetDateTime(int i) => reader.GetDateTime(i);
		public override decimal GetDecimal(int i) => reader.GetDecimal(i);
		public override double GetDouble(int i) => reader.GetDouble(i);
		public override float GetFloat(int i) => reader.GetFloat(i);
		public override short GetInt16(int i) => reader.GetInt16(i);
		public override long GetInt64(int i) => reader.GetInt64(i);
		public override string GetString(int i) => reader.GetString(i);
		public override Guid GetGuid(int i) => reader.GetGuid(i);
		public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length) => reader.GetBytes(i, fieldOffset, buffer, bufferOffset, length);
		public override long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length) => reader.GetChars(i, fieldOffset, buffer, bufferOffset, length);
		public override string GetDataTypeName(int i) => reader.GetDataTypeName(i);
		public override string GetName(int i) => reader.GetName(i);
		public override int GetOrdinal(string name) => reader.GetOrdinal(name);
		public override DataTable GetSchemaTable() => reader.GetSchemaTable();
		public override bool IsDBNull(int i) => reader.IsDBNull(i);
		public override bool NextResult() => reader.NextResult();
		public override bool Read() => reader.Read();
		/// <summary>
		/// Unlike OleDb, closing the reader also disposes the SQLite command that was made for it.
		/// </summary>
		public override void Close() { reader.Close(); command.Dispose(); }
		public override int Depth => reader.Depth;
		public override int FieldCount => reader.FieldCount;
		public override bool HasRows => reader.HasRows;
		public override bool IsClosed => reader.IsClosed;
		public override int RecordsAffected => reader.RecordsAffected;
		public override IEnumerator GetEnumerator() => new DbEnumerator(this);
	}
}
