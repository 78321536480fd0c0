/*
 * Wraps one encrypted SQL Server Compact file that sits next to the executable, and keeps the
 * current connection and transaction in fields. Conecta must run first, since every command is
 * built on con; Desconecta closes and clears it. ExecuteQuery and ExecuteNonQuery attach trans
 * when one is open, catch every exception, print it to the console and return false. The scalar
 * helpers let exceptions reach the caller and map a null result to 0 or an empty string. All
 * helpers take their parameters as a flat list of name/value pairs.
 */
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Windows.Forms;
using System;

namespace prisaRa.Classes
{
    class Banco
    {
        /// <summary>
        /// Built once per instance from the executable's folder, so moving the .sdf file elsewhere
        /// makes Conecta fail.
        /// </summary>
        private string strcon =

            "Data Source=" +
            Path.GetDirectoryName(Application.ExecutablePath) +
            "\\spa.sdf;" +
            "Encrypt Database=True;" +
            "Password=YOUR_DATABASE_PASSWORD";

        /// <summary>
        /// Shared by every command method. It is null before Conecta and reset to null after a
        /// successful Desconecta.
        /// </summary>
        private SqlCeConnection con = null;
        /// <summary>
        /// Set only between BeginTransaction and Commit/Rollback, and assigned to each command
        /// built by ExecuteQuery and ExecuteNonQuery.
        /// </summary>
        private SqlCeTransaction trans = null;

        /// <summary>
        /// Método responsável por abrir uma conexão com o Banco
        /// </summary>
        /// <returns>Retorna verdadeiro ou falso caso a conexão tenha sido aberta</returns>
        public bool Conecta()
        {
            bool ret = false;
            try
            {
                // A new connection object is created on every call, so each Conecta/Desconecta
                // pair works on its own connection.
                this.con = new SqlCeConnection(this.strcon);
                this.con.Open();
                ret = true; 
            }
            catch (Exception e)
            {
                // The exception is only written to the console; the caller learns of it solely
                // through the false result.
                System.Console.WriteLine("Erro conexão: " + e.Message);
            }
            return ret;
        }

        /// <summary>
        /// Método responsável por fechar uma conexão com o Banco
        /// </summary>
        public void Desconecta()
        {
            if (this.con != null)
            {
                // Only an open connection is closed and cleared; a connection in any other state
                // is left in con untouched.
                if (this.con.State == ConnectionState.Open)
                {
                    this.con.Close();
                    this.con = null;
                }
            }
        }

        public void BeginTransaction()
        {
            // Without an open connection this does nothing, and trans keeps its previous value.
            if (this.con != null)
                if (this.con.State == ConnectionState.Open)
                    this.trans = this.con.BeginTransaction();
        }
        public void CommitTransaction()
        {
            if (this.con != null && this.trans != null)
            {
                if (this.con.State == ConnectionState.Open)
                {
                    // trans is cleared after the commit so that later commands run outside any
                    // transaction.
                    this.trans.Commit();
                    this.trans = null;
                }
            }
        }
        public void RollbackTransaction()
        {
            if (this.con != null && this.trans != null)
            {
                if (this.con.State == ConnectionState.Open)
                {
                    this.trans.Rollback();
                    this.trans = null;
                }
            }
        }

        /// <summary>
        /// Método que executa uma busca de consulta no Banco e retorna o result dentro de uma tabela
        /// </summary>
        /// <param name="sql">Comando sql</param>
        /// <param name="dt">Tabela com a consulta efetuada</param>
        /// <param name="parametros">Valores que aparecem no sql</param>
        /// <returns>Verdadeiro ou falso caso a consulta ocorra com sucesso</returns>
        public bool ExecuteQuery(string sql, out DataTable dt, params object[] parametros)
        {
            // Assigned before the try so the out parameter is always set, even when the query
            // throws.
            dt = new DataTable();

            try
            {
                SqlCeCommand cmd = new SqlCeCommand(sql, this.con);
                cmd.Transaction = this.trans;
                // Reads pairs: an even index is the name and the next item is the value, e.g. {
                // "@nrAnimal", 5 } adds @nrAnimal = 5. An odd-length array throws on i + 1, which
                // is caught and gives false.
                for (int i = 0; i < parametros.Length; i += 2)
                    cmd.Parameters.AddWithValue(parametros[i].ToString(), parametros[i + 1]);
                SqlCeDataReader sqlReader = cmd.ExecuteReader();
                dt.Load(sqlReader);
                sqlReader.Close();
                return true;
            }
            catch ( Exception ex)
            {
                System.Console.WriteLine("Erro execute query: " + ex.Message);
                return false;
            }

        }

        public bool ExecuteNonQuery(string sql, params object[] parametros)
        {
            try
            {
                SqlCeCommand cmd = new SqlCeCommand(sql, this.con);
                cmd.Transaction = this.trans;
                for (int i = 0; i < parametros.Length; i += 2)
                {
                    cmd.Parameters.AddWithValue(parametros[i].ToString(), parametros[i + 1]);
                }
                // The affected-row count is discarded, so success means only that no exception
                // occurred.
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Erro execute non query: " + e.Message);
                return false;
            }
        }

        public int GetIdentity()
        {
            // Runs on the current connection, so it must be called before Desconecta. A null
            // scalar result becomes 0.
            SqlCeCommand cmd = new SqlCeCommand("SELECT @@IDENTITY", this.con);
            Object ret = cmd.ExecuteScalar();
            if (ret != null)
                return Convert.ToInt32(ret);
            else return 0;
        }

        /// <summary>
        /// Not wrapped in try/catch, so connection or SQL errors reach the caller. No row gives 0.
        /// </summary>
        public Decimal getDecimal(string sql, params object[] parametros)
        {
            SqlCeCommand cmd = new SqlCeCommand(sql, this.con);
            for (int i = 0; i < parametros.Length; i += 2)
                cmd.Parameters.AddWithValue(parametros[i].ToString(), parametros[i+1]);
            Object ret = cmd.ExecuteScalar();
            if (ret != null)
                return Convert.ToDecimal(ret);
            else return 0;
        }

        public int getInt32(string sql, params object[] parametros)
        {
            SqlCeCommand cmd = new SqlCeCommand(sql, this.con);
            for (int i = 0; i < parametros.Length; i += 2)
                cmd.Parameters.AddWithValue(parametros[i].ToString(), parametros[i + 1]);
            Object ret = cmd.ExecuteScalar();
            if (ret != null)
                return Convert.ToInt32(ret);
            else return 0;
        }

        /// <summary>
        /// A null scalar result, meaning no row, gives an empty string.
        /// </summary>
        public string getString(string sql, params object[] parametros)
        {
            SqlCeCommand cmd = new SqlCeCommand(sql, this.con);
            for (int i = 0; i < parametros.Length; i += 2)
                cmd.Parameters.AddWithValue(parametros[i].ToString(), parametros[i + 1]);
            Object ret = cmd.ExecuteScalar();
            if (ret != null)
                return ret.ToString();
            else return "";
        }
    }
}
