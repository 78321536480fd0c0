/*
 * Records and queries weighings, which are evento rows holding an animal number, date, batch and
 * weight. Each call opens its own Banco connection and closes it before returning. A failed
 * connection gives false, null or 0.0. buscaRepetido lets a caller see whether an animal is
 * already weighed in a batch before calling incluir. The three aggregate methods share one
 * pattern: run a single SUM, MAX or MIN over the batch and turn the one result cell into a double,
 * falling back to 0.0.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;

namespace prisaRa.Classes
{
    class Pesagem
    {
        private Banco banco;
        private string sql;

        public Pesagem()
        {
            banco = new Banco();
        }

        public bool incluir(int nrAnimal, DateTime data, int lote, double peso)
        {
            if (banco.Conecta())
            {
                string SQL = "insert into evento(nrAnimal, data, lote, peso)";
                SQL += " values (@nrAnimal, @data, @lote, @peso)";
                // Parameters go to ExecuteNonQuery as alternating name and value pairs, in the
                // same order as the placeholders.
                bool ret = banco.ExecuteNonQuery(SQL, "@nrAnimal", nrAnimal, "@data", data, "@lote", lote, "@peso", peso);
                banco.Desconecta();
                return ret;
            }
            return false;
        }

        public bool excluir(int cod)
        {
            if (banco.Conecta())
            {
                string SQL = "delete from evento";
                // cod identifies a single weighing, so at most one row matches.
                SQL += " where cod=@cod";
                bool ret = banco.ExecuteNonQuery(SQL, "@cod", cod);
                banco.Desconecta();
                return ret;
            }
            return false;
        }

        public DataTable buscaRepetido(int nrAnimal, int lote)
        {
            if (banco.Conecta())
            {
                DataTable dtbResultado;
                // A non-empty result means this animal already has a weighing in this batch; an
                // empty table means it has none.
                string SQL = "select * from evento where nrAnimal=" + nrAnimal.ToString() + " and evento.lote = " + lote.ToString();

                banco.ExecuteQuery(SQL, out dtbResultado);
                banco.Desconecta();
                return dtbResultado;
            }
            return null;
        }

        public double getPesoLote(int lote)
        {
            DataTable dtbResultado;
            string SQL;
            if (banco.Conecta())
            {
                // Over no rows SUM gives NULL, which arrives as DBNull, so the conversion below
                // fails and gives 0.0.
                SQL = "select sum(peso) as soma from evento where lote =" + lote.ToString();
                banco.ExecuteQuery(SQL, out dtbResultado);
                banco.Desconecta();
                // An aggregate with no GROUP BY returns one row even for an empty batch, so this
                // guard only matters if the query returns nothing. For weights 300.5 and 280 the
                // sum is 580.5.
                if (dtbResultado.Rows.Count >= 1)
                {
                    double peso;
                    try
                    {
                        peso = Convert.ToDouble(dtbResultado.Rows[0]["soma"]);
                    }
                    catch
                    {
                        peso = 0.0;
                    }
                    return peso;
                }
            }
            return 0.0;
        }

        public double getPesoMax(int lote)
        {
            DataTable dtbResultado;
            string SQL;
            if (banco.Conecta())
            {
                // The column is aliased soma like the sum query, so the same conversion code reads
                // it. MAX over no rows is also NULL and ends as 0.0, so an empty batch and a zero
                // weight look the same.
                SQL = "select max(peso) as soma from evento where lote =" + lote.ToString();
                banco.ExecuteQuery(SQL, out dtbResultado);
                banco.Desconecta();
                if (dtbResultado.Rows.Count >= 1)
                {
                    double peso;
                    try
                    {
                        peso = Convert.ToDouble(dtbResultado.Rows[0]["soma"]);
                    }
                    catch
                    {
                        peso = 0.0;
                    }
                    return peso;
                }
            }
            return 0.0;
        }

        public double getPesoMin(int lote)
        {
            DataTable dtbResultado;
            string SQL;
            if (banco.Conecta())
            {
                // Same handling as getPesoMax: an empty batch also gives 0.0.
                SQL = "select min(peso) as soma from evento where lote =" + lote.ToString();
                banco.ExecuteQuery(SQL, out dtbResultado);
                banco.Desconecta();
                if (dtbResultado.Rows.Count >= 1)
                {
                    double peso;
                    try
                    {
                        peso = Convert.ToDouble(dtbResultado.Rows[0]["soma"]);
                    }
                    catch
                    {
                        peso = 0.0;
                    }
                    return peso;
                }
            }
            return 0.0;
        }
    }
}
