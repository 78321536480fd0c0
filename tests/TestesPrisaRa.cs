/*
 * Runs xUnit tests of Animal, Lote, Pesagem and Banco against the database file, and of the main
 * form through its internal controls. The constructor empties the database before every test, so
 * no test depends on another's data. novoLote relies on getLotes listing the newest lot first.
 * conexao uses reflection to check that each data call closes its connection. SemArquivoDoBanco
 * moves the file aside and always puts it back, and JanelaFazOsTrabalhos clicks the form's buttons
 * as a user would.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using prisaRa.Classes;
using Xunit;

namespace prisaRa.Tests
{
    // Every test shares spa.sdf beside the runner, so all stand in this one class and each starts
    // from an empty database.
    public class TestesPrisaRa
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so these objects are fresh each time.
        /// </summary>
        private Animal animal = new Animal();
        private Lote lote = new Lote();
        private Pesagem pesagem = new Pesagem();

        public TestesPrisaRa()
        {
            // This runs before each test and empties every table.
            lote.limpaBanco();
        }

        private int novoLote(string descricao)
        {
            lote.incluir(descricao);
            // Row 0 is the lot just made, because lots are listed newest first, as
            // ListaLotesMaisNovoPrimeiro checks.
            return Convert.ToInt32(lote.getLotes().Rows[0]["cod"]);
        }

        // The connection a data class's Banco still holds: null once Desconecta has closed it.
        private static object conexao(object classe)
        {
            // The data class's private field must be named banco and Banco's connection field con.
            // GetField gives null for a missing name, so a rename makes this throw
            // NullReferenceException.
            object banco = classe.GetType().GetField("banco", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(classe);
            return typeof(Banco).GetField("con", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(banco);
        }

        [Fact]
        public void IncluiEBuscaAnimal()
        {
            Assert.True(animal.incluir(7, "Mimosa", "BR7", 1, "mansa"));
            Assert.Null(conexao(animal));
            DataRow r = animal.getAnimal("7").Rows[0];
            Assert.Equal("Mimosa", r["nome"]);
            Assert.Equal("BR7", r["xBov"]);
            // Convert.ToInt32 keeps the check independent of the integer type the reader returns.
            Assert.Equal(1, Convert.ToInt32(r["sexo"]));
            Assert.Equal("mansa", r["obs"]);
            // An unknown number gives an empty table, not null.
            Assert.Equal(0, animal.getAnimal("8").Rows.Count);
        }

        [Fact]
        public void RecusaNumeroRepetido()
        {
            animal.incluir(7, "Mimosa", "BR7", 1, "");
            // A repeated number is refused with false, and the first record is left as it was.
            Assert.False(animal.incluir(7, "Estrela", "BR8", 0, ""));
            Assert.Equal("Mimosa", animal.getAnimal("7").Rows[0]["nome"]);
        }

        [Fact]
        public void ListaAnimaisPorNumero()
        {
            animal.incluir(9, "C", "", 0, "");
            animal.incluir(3, "A", "", 0, "");
            animal.incluir(5, "B", "", 0, "");
            // Animals come back by ascending number whatever the insertion order: 9, 3, 5 gives 3,
            // 5, 9.
            Assert.Equal(new[] { 3, 5, 9 }, animal.getAnimais().Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["nrAnimal"])));
        }

        [Fact]
        public void AtualizaAnimal()
        {
            animal.incluir(7, "Mimosa", "BR7", 1, "");
            Assert.True(animal.atualiza(7, "Estrela", "BR9", 0, "vendida"));
            Assert.Null(conexao(animal));
            DataRow r = animal.getAnimal("7").Rows[0];
            Assert.Equal(new object[] { "Estrela", "BR9", 0, "vendida" }, new[] { r["nome"], r["xBov"], Convert.ToInt32(r["sexo"]), r["obs"] });
        }

        [Fact]
        public void ListaLotesMaisNovoPrimeiro()
        {
            Assert.True(lote.incluir("janeiro"));
            Assert.True(lote.incluir("fevereiro"));
            Assert.Null(conexao(lote));
            DataTable lotes = lote.getLotes();
            Assert.Equal(new object[] { "fevereiro", "janeiro" }, lotes.Rows.Cast<DataRow>().Select(r => r["descricao"]));
        }

        [Fact]
        public void PesaUmaVezPorLote()
        {
            animal.incluir(7, "Mimosa", "", 1, "");
            int janeiro = novoLote("janeiro");
            int fevereiro = novoLote("fevereiro");
            // Before any weighing, no repeat is found.
            Assert.Equal(0, pesagem.buscaRepetido(7, janeiro).Rows.Count);
            Assert.True(pesagem.incluir(7, new DateTime(2026, 1, 10), janeiro, 350.5));
            Assert.Null(conexao(pesagem));
            Assert.Equal(1, pesagem.buscaRepetido(7, janeiro).Rows.Count);
            // The repeat check is per lot: the same animal in fevereiro is not found.
            Assert.Equal(0, pesagem.buscaRepetido(7, fevereiro).Rows.Count);

            DataTable pesagens = lote.getLote(janeiro);
            Assert.Equal(1, pesagens.Rows.Count);
            Assert.Equal("Mimosa", pesagens.Rows[0]["nome"]);
            // The date comes back as a DateTime equal to the one saved.
            Assert.Equal(new DateTime(2026, 1, 10), pesagens.Rows[0]["data"]);
            Assert.Equal(350.5, Convert.ToDouble(pesagens.Rows[0]["peso"]));
            Assert.Equal(0, lote.getLote(fevereiro).Rows.Count);
        }

        [Fact]
        public void RecusaPesagemDeAnimalNaoCadastrado()
        {
            int cod = novoLote("janeiro");
            // Animal 99 was never registered, so the insert fails and leaves no row behind.
            Assert.False(pesagem.incluir(99, DateTime.Today, cod, 300));
            Assert.Equal(0, pesagem.buscaRepetido(99, cod).Rows.Count);
        }

        [Fact]
        public void ExcluiPesagem()
        {
            animal.incluir(7, "Mimosa", "", 1, "");
            int cod = novoLote("janeiro");
            pesagem.incluir(7, DateTime.Today, cod, 350.5);
            // The weighing's cod is taken from getLote's cod column, as the form's Excluir button
            // does.
            Assert.True(pesagem.excluir(Convert.ToInt32(lote.getLote(cod).Rows[0]["cod"])));
            Assert.Null(conexao(pesagem));
            Assert.Equal(0, lote.getLote(cod).Rows.Count);
        }

        [Fact]
        public void PesosDoLote()
        {
            animal.incluir(7, "Mimosa", "", 1, "");
            animal.incluir(8, "Estrela", "", 1, "");
            int cod = novoLote("janeiro");
            int vazio = novoLote("fevereiro");
            pesagem.incluir(7, DateTime.Today, cod, 350.5);
            pesagem.incluir(8, DateTime.Today, cod, 410);
            // 350.5 + 410 = 760.5 for the total, 410 for the maximum and 350.5 for the minimum.
            Assert.Equal(new[] { 760.5, 410, 350.5 }, new[] { pesagem.getPesoLote(cod), pesagem.getPesoMax(cod), pesagem.getPesoMin(cod) });
            // A lot with no weighings gives 0 for all three, not null or an exception.
            Assert.Equal(new[] { 0.0, 0.0, 0.0 }, new[] { pesagem.getPesoLote(vazio), pesagem.getPesoMax(vazio), pesagem.getPesoMin(vazio) });
        }

        [Fact]
        public void LimpaBanco()
        {
            animal.incluir(7, "Mimosa", "", 1, "");
            int cod = novoLote("janeiro");
            pesagem.incluir(7, DateTime.Today, cod, 350.5);
            Assert.True(lote.limpaBanco());
            Assert.Null(conexao(lote));
            // A sum of zero means all three tables are empty.
            Assert.Equal(0, animal.getAnimais().Rows.Count + lote.getLotes().Rows.Count + pesagem.buscaRepetido(7, cod).Rows.Count);
        }

        [Fact]
        public void BancoTransacoesIdentidadeELeituras()
        {
            Banco banco = new Banco();
            Assert.True(banco.Conecta());
            // These steps use Banco directly; rolling back discards the insert, so the count that
            // follows is 0.
            banco.BeginTransaction();
            Assert.True(banco.ExecuteNonQuery("insert into lote(descricao) values (@d)", "@d", "desfeito"));
            banco.RollbackTransaction();
            Assert.Equal(0, banco.getInt32("select count(*) from lote"));

            banco.BeginTransaction();
            banco.ExecuteNonQuery("insert into lote(descricao) values (@d)", "@d", "janeiro");
            // The identity is read before the commit, on the same connection that made the insert.
            int cod = banco.GetIdentity();
            banco.CommitTransaction();
            // Reconnecting shows that the committed row was kept.
            banco.Desconecta();

            Assert.True(banco.Conecta());
            Assert.Equal("janeiro", banco.getString("select descricao from lote where cod=@cod", "@cod", cod));
            Assert.Equal(cod, banco.getDecimal("select max(cod) from lote"));
            DataTable dt;
            Assert.True(banco.ExecuteQuery("select * from lote", out dt));
            Assert.Equal(1, dt.Rows.Count);
            // A query that fails returns false instead of throwing.
            Assert.False(banco.ExecuteQuery("select * from naoexiste", out dt));
            banco.Desconecta();
        }

        [Fact]
        public void SemArquivoDoBanco()
        {
            // The database file is expected beside the executable; under the test runner, that is
            // the runner's own folder.
            string arquivo = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "spa.sdf");
            // The copy lets finally restore the file even when an assertion fails.
            File.Copy(arquivo, arquivo + ".fora", true);
            File.Delete(arquivo);
            try
            {
                Assert.False(new Banco().Conecta());
                // Conecta must not create a missing file.
                Assert.False(File.Exists(arquivo));
                Assert.False(animal.incluir(7, "Mimosa", "", 1, ""));
                // With no file, reads give null, which is the case frmPrincipal's lido reports to
                // the user.
                Assert.Null(animal.getAnimais());
                Assert.Null(lote.getLotes());
                Assert.Null(lote.getLote(1));
                Assert.Null(pesagem.buscaRepetido(7, 1));
            }
            finally
            {
                File.Copy(arquivo + ".fora", arquivo, true);
            }
        }

        [Fact]
        public void JanelaFazOsTrabalhos()
        {
            using (frmPrincipal janela = new frmPrincipal())
            {
                janela.Show();
                // Buttons are found by caption, so renaming one breaks this test.
                Func<string, Button> botao = texto => janela.Controls.OfType<Button>().First(b => b.Text == texto);
                janela.txtNrAnimal.Text = "7";
                janela.txtNome.Text = "Mimosa";
                botao("Incluir").PerformClick();
                janela.txtDescricao.Text = "janeiro";
                botao("Novo lote").PerformClick();
                janela.txtNrPesagem.Text = "7";
                // Data stays at the picker's default value.
                janela.txtPeso.Text = "350";
                botao("Pesar").PerformClick();

                Assert.Equal(1, janela.gridAnimais.Rows.Count);
                Assert.Equal("Mimosa", janela.gridPesagens.Rows[0].Cells["nome"].Value);
                // The space after 350 proves the total is exactly 350 and not a longer number
                // starting with those digits.
                Assert.StartsWith("Total: 350 ", janela.lblPesos.Text);
            }
        }
    }
}
