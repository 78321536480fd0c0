/*
 * Reads and changes batch (lote) data through a Banco object. Each method opens a connection, runs
 * one SQL statement or a short series, and closes it before returning. A failed connection gives
 * false or null instead of a result. getLote returns the weighings recorded for one batch, joined
 * with animal names. limpaBanco empties the evento, lote and animal tables.
 */
using System.Linq;
using System.Data;
using System.Windows.Forms;

namespace prisaRa.Classes
{
    class Lote
    {
        private Banco banco;
        private string sql;

        public Lote()
        {
            banco = new Banco();
        }
        public bool incluir(string descricao)
        {
            if (banco.Conecta())
            {
                string SQL = "insert into lote(descricao)";
                SQL += " values (@descricao)";
                // The result is kept in ret so the connection can be closed before it is returned.
                bool ret = banco.ExecuteNonQuery(SQL, "@descricao", descricao);
                banco.Desconecta();
                return ret;
            }
            return false;
        }

        public DataTable getLotes()
        {
            if (banco.Conecta())
            {
                DataTable dtbResultado;
                string SQL = "SELECT * FROM lote ORDER BY cod desc";

                banco.ExecuteQuery(SQL, out dtbResultado);
                banco.Desconecta();
                return dtbResultado;
            }
            return null;
        }

        public DataTable getLote(int lote)
        {
            if (banco.Conecta())
            {
                DataTable dtbResultado;
                // Inner joins drop any evento row whose batch or animal has no matching row, so
                // only fully linked weighings appear.
                string SQL = "select evento.cod, evento.nrAnimal, nome, data, peso from evento inner join lote on (evento.lote = lote.cod) inner join animal on (animal.nrAnimal=evento.nrAnimal) where evento.lote = " + lote.ToString();

                banco.ExecuteQuery(SQL, out dtbResultado);
                banco.Desconecta();
                return dtbResultado;
            }
            return null;
        }

        public bool limpaBanco()
        {
            if (banco.Conecta())
            {
                // evento rows point to lote and animal, as the joins in getLote show, so they are
                // deleted first; only the result of the last delete is returned.
                string SQL = "delete from evento";
                banco.ExecuteNonQuery(SQL);
                SQL = "delete from lote";
                banco.ExecuteNonQuery(SQL);
                SQL = "delete from animal";
                bool ret = banco.ExecuteNonQuery(SQL);
                banco.Desconecta();
                return ret;
            }
            return false;
        }
    }
}
