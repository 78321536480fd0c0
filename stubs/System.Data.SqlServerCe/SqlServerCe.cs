// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which is Windows-only native code:
// only the members that Banco.cs calls, handing the work on to Mono.Data.Sqlite and the system's
// SQLite. Like SQL Server Compact it refuses to open a file that is not there and enforces foreign
// keys. "Encrypt Database" and "Password" are accepted and not applied: Debian's SQLite has no
// encryption.
using System.Collections;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Unlike SQL Server Compact's SqlCeConnection, which derives from DbConnection, this class has
    /// no base class, so it has no Dispose and cannot go in a using block.
    /// </summary>
    public class SqlCeConnection
    {
        internal SqliteConnection con;

        public SqlCeConnection(string conexao)
        {
            DbConnectionStringBuilder parametros = new DbConnectionStringBuilder();
            parametros.ConnectionString = conexao;
            // Only Data Source is read, and backslashes become the platform's path separator; SQL
            // Server Compact takes the path as written.
            string arquivo = parametros["Data Source"].ToString().Replace('\\', IO.Path.DirectorySeparatorChar);
            con = new SqliteConnection("Data Source=" + arquivo + ";FailIfMissing=True");
        }

        public ConnectionState State
        {
            get { return con.State; }
        }

        public void Open()
        {
            con.Open();
            new SqliteCommand("PRAGMA foreign_keys = ON", con).ExecuteNonQuery();
        }

        public void Close()
        {
            con.Close();
        }

        public SqlCeTransaction BeginTransaction()
        {
            return new SqlCeTransaction(con.BeginTransaction());
        }
    }

    public class SqlCeTransaction
    {
        internal SqliteTransaction trans;

        internal SqlCeTransaction(SqliteTransaction trans)
        {
            this.trans = trans;
        }

        public void Commit()
        {
            trans.Commit();
        }

        public void Rollback()
        {
            trans.Rollback();
        }
    }

    public class SqlCeParameterCollection
    {
        private SqliteParameterCollection parametros;

        internal SqlCeParameterCollection(SqliteParameterCollection parametros)
        {
            this.parametros = parametros;
        }

        /// <summary>
        /// Returns nothing here, while SQL Server Compact's AddWithValue returns the SqlCeParameter
        /// it added.
        /// </summary>
        public void AddWithValue(string nome, object valor)
        {
            parametros.AddWithValue(nome, valor);
        }
    }

    public class SqlCeCommand
    {
        private SqliteCommand cmd;

        public SqlCeCommand(string sql, SqlCeConnection con)
        {
            // SQL Server Compact's last identity is SQLite's last_insert_rowid().
            cmd = new SqliteCommand(sql.Replace("@@IDENTITY", "last_insert_rowid()"), con.con);
            Parameters = new SqlCeParameterCollection(cmd.Parameters);
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        public SqlCeTransaction Transaction
        {
            // Set-only here, unlike SqlCeCommand.Transaction, which can also be read.
            set { cmd.Transaction = value == null ? null : value.trans; }
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(cmd.ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            return cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return cmd.ExecuteScalar();
        }
    }

    // What DataTable.Load reads, passed on to SQLite's reader.
    public class SqlCeDataReader : DbDataReader
    {
        private DbDataReader r;

        internal SqlCeDataReader(DbDataReader r)
        {
            this.r = r;
        }

        public override object this[int i] => r[i];
        public override object this[string nome] => r[nome];
        public override int Depth => r.Depth;
        public override int FieldCount => r.FieldCount;
        public override bool HasRows => r.HasRows;
        public override bool IsClosed => r.IsClosed;
        public override int RecordsAffected => r.RecordsAffected;
        public override void Close() => r.Close();
        public override bool GetBoolean(int i) => r.GetBoolean(i);
        public override byte GetByte(int i) => r.GetByte(i);
        public override long GetBytes(int i, long o, byte[] b, int bo, int n) => r.GetBytes(i, o, b, bo, n);
        public override char GetChar(int i) => r.GetChar(i);
        public override long GetChars(int i, long o, char[] b, int bo, int n) => r.GetChars(i, o, b, bo, n);
        public override string GetDataTypeName(int i) => r.GetDataTypeName(i);
        public override DateTime GetDateTime(int i) => r.GetDateTime(i);
        public override decimal GetDecimal(int i) => r.GetDecimal(i);
        public override double GetDouble(int i) => r.GetDouble(i);
        public override IEnumerator GetEnumerator() => r.GetEnumerator();
        public override Type GetFieldType(int i) => r.GetFieldType(i);
        public override float GetFloat(int i) => r.GetFloat(i);
        public override Guid GetGuid(int i) => r.GetGuid(i);
        public override short GetInt16(int i) => r.GetInt16(i);
        public override int GetInt32(int i) => r.GetInt32(i);
        public override long GetInt64(int i) => r.GetInt64(i);
        public override string GetName(int i) => r.GetName(i);
        public override int GetOrdinal(string nome) => r.GetOrdinal(nome);
        public override DataTable GetSchemaTable() => r.GetSchemaTable();
        public override string GetString(int i) => r.GetString(i);
        public override object GetValue(int i) => r.GetValue(i);
        public override int GetValues(object[] valores) => r.GetValues(valores);
        public override bool IsDBNull(int i) => r.IsDBNull(i);
        public override bool NextResult() => r.NextResult();
        public override bool Read() => r.Read();
    }
}
