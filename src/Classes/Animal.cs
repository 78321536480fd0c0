/*
 * Stores and reads rows of the animal table through its own Banco instance. Each method opens a
 * connection, runs one parameterized statement and closes the connection again, so no connection
 * is kept between calls. If the connection cannot be opened, the write methods return false and
 * the read methods return null. If the statement itself fails, the connection is still closed:
 * writes return false, and reads return the table Banco created, which may be empty.
 */
using System.Data;

namespace prisaRa.Classes
{
    class Animal
    {
        private Banco banco;
        private string sql;

        public Animal()
        {
            this.banco = new Banco();
        }

        /// <summary>
        /// Returns true only when the connection opened and the insert ran without an exception.
        /// </summary>
        public bool incluir(int nrAnimal, string nome, string xBov, int sexo, string obs)
        {
            if (banco.Conecta())
            {
                string sqlt = "insert into animal(nrAnimal, nome, xBov, sexo, obs)";
                sqlt += " values (@nrAnimal, @nome, @xBov, @sexo, @obs)";
                // The array alternates parameter name and value, and Banco pairs index i with i+1,
                // so the order of these pairs must be kept.
                bool ret = banco.ExecuteNonQuery(sqlt, new object[] { "@nrAnimal", nrAnimal, "@nome", nome, "@xBov", xBov, "@sexo", sexo, "@obs", obs });
                banco.Desconecta();
                return ret;
            }
            else
                return false;
            
        }
        public DataTable getAnimais()
        {
            if (banco.Conecta())
            {
                DataTable dt;
                string sqlt = "SELECT * FROM animal ORDER BY nrAnimal";
                banco.ExecuteQuery(sqlt, out dt, new object[] { });
                banco.Desconecta();
                return dt;
            }
            else
                return null;
        }
        /// <summary>
        /// The row is matched by nrAnimal only. Matching no row still returns true, because Banco
        /// ignores the affected-row count.
        /// </summary>
        public bool atualiza(int nrAnimal, string nome, string xBov, int sexo, string obs)
        {
            if (banco.Conecta())
            {
                string sqlt = "update animal set nome=@nome, xBov=@xBov, sexo=@sexo, obs=@obs where nrAnimal=@nrAnimal";
                bool ret = banco.ExecuteNonQuery(sqlt, new object[] { "@nrAnimal", nrAnimal, "@nome", nome, "@xBov", xBov, "@sexo", sexo, "@obs", obs });
                banco.Desconecta();
                return ret;
            }
            else
                return false;
        }
        /// <summary>
        /// Returns a table with the rows whose nrAnimal matches, or zero rows when none does.
        /// </summary>
        public DataTable getAnimal(string nrAnimal)
        {
            if (banco.Conecta())
            {
                DataTable dt;
                string sqlt = "SELECT * FROM animal where nrAnimal = @nrAnimal";
                banco.ExecuteQuery(sqlt, out dt, new object[] { "@nrAnimal", nrAnimal });
                banco.Desconecta();
                return dt;
            }
            else
                return null;
        }
    }
}
