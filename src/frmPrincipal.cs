/*
 * Builds the main window in code, with labels, fields, buttons and two grids at fixed coordinates,
 * and wires each button to a handler that calls Animal, Lote or Pesagem and then reloads what
 * changed. The left side saves and looks up animals by number. On the right, lots are created and
 * chosen in a combo box, and weighings are added to or removed from the chosen lot. Writes return
 * a bool and reads a DataTable that is null when the read failed. Both results go through avisa,
 * which shows a message only when the flag is false. Choosing another lot refreshes the weighing
 * grid and the total, maximum and minimum label.
 */
using System;
using System.Data;
using System.Windows.Forms;
using prisaRa.Classes;

namespace prisaRa
{
    class frmPrincipal : Form
    {
        /// <summary>
        /// These objects are created once and serve every button; the tests check that each call
        /// has released its connection when it returns.
        /// </summary>
        private Animal animal = new Animal();
        private Lote lote = new Lote();
        private Pesagem pesagem = new Pesagem();

        /// <summary>
        /// The controls are internal so the tests can fill fields and read grids and labels
        /// directly.
        /// </summary>
        internal TextBox txtNrAnimal = new TextBox();
        internal TextBox txtNome = new TextBox();
        internal TextBox txtXBov = new TextBox();
        internal ComboBox cboSexo = new ComboBox();
        internal TextBox txtObs = new TextBox();
        internal DataGridView gridAnimais = new DataGridView();
        internal TextBox txtDescricao = new TextBox();
        internal ComboBox cboLote = new ComboBox();
        internal TextBox txtNrPesagem = new TextBox();
        internal TextBox txtPeso = new TextBox();
        internal DateTimePicker dtpData = new DateTimePicker();
        internal DataGridView gridPesagens = new DataGridView();
        internal Label lblPesos = new Label();

        public frmPrincipal()
        {
            Text = "prisaRa";
            ClientSize = new System.Drawing.Size(870, 560);

            campo("Número", txtNrAnimal, 10, 10, 80);
            campo("Nome", txtNome, 10, 40, 200);
            campo("xBov", txtXBov, 10, 70, 120);
            campo("Sexo", cboSexo, 10, 100, 120);
            campo("Obs", txtObs, 10, 130, 340);
            botao("Incluir", 80, 160, incluirAnimal);
            botao("Alterar", 170, 160, alterarAnimal);
            botao("Buscar", 260, 160, buscarAnimal);
            // poe returns the control, so the caller can set a height after position and width are
            // placed.
            poe(gridAnimais, 10, 195, 410).Height = 355;

            campo("Descrição", txtDescricao, 440, 10, 250);
            botao("Novo lote", 770, 10, novoLote);
            campo("Lote", cboLote, 440, 40, 250);
            campo("Animal", txtNrPesagem, 440, 70, 80);
            campo("Peso", txtPeso, 440, 100, 80);
            campo("Data", dtpData, 440, 130, 200);
            botao("Pesar", 510, 160, pesar);
            botao("Excluir", 600, 160, excluirPesagem);
            botao("Limpar banco", 690, 160, limparBanco).Width = 110;
            poe(gridPesagens, 440, 195, 420).Height = 320;
            poe(lblPesos, 440, 525, 420);

            dtpData.Format = DateTimePickerFormat.Short;
            cboSexo.DropDownStyle = ComboBoxStyle.DropDownList;
            cboSexo.Items.AddRange(new object[] { "Macho", "Fêmea" });
            // The selected index itself is saved as the animal's sexo (0 Macho, 1 Fêmea), and
            // buscarAnimal sets it back from the stored value, so this item order must stay as it
            // is.
            cboSexo.SelectedIndex = 0;
            cboLote.DropDownStyle = ComboBoxStyle.DropDownList;
            // These name columns of the table from getLotes, so SelectedValue is the chosen lot's
            // cod.
            cboLote.DisplayMember = "descricao";
            cboLote.ValueMember = "cod";
            // atualizaLotes also calls atualizaPesagens itself, so the grid and label are
            // refreshed even when rebinding leaves the selection unchanged.
            cboLote.SelectedIndexChanged += delegate { atualizaPesagens(); };
            foreach (DataGridView grid in new DataGridView[] { gridAnimais, gridPesagens })
            {
                grid.ReadOnly = true;
                grid.AllowUserToAddRows = false;
                // Whole-row selection lets excluirPesagem take the weighing from CurrentRow.
                // Without the add row, the grid's row count equals the number of records.
                grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            }
            atualizaAnimais();
            atualizaLotes();
        }

        private Control poe(Control c, int x, int y, int largura)
        {
            // Only position and width are set; the control keeps its current height.
            c.SetBounds(x, y, largura, c.Height);
            Controls.Add(c);
            return c;
        }

        private void campo(string rotulo, Control c, int x, int y, int largura)
        {
            // The label is 70 pixels wide and 3 pixels lower, so it lines up with the field, which
            // starts at x + 70; for example, a field placed at 440 begins at 510.
            poe(new Label(), x, y + 3, 70).Text = rotulo;
            poe(c, x + 70, y, largura);
        }

        private Control botao(string texto, int x, int y, EventHandler acao)
        {
            Button b = new Button();
            b.Text = texto;
            b.Click += acao;
            // Buttons are 85 wide; a caller can widen one afterwards, as Limpar banco does to 110.
            return poe(b, x, y, 85);
        }

        /// <summary>
        /// Callers pass the success of an operation, so nothing is shown on success.
        /// </summary>
        private void avisa(bool ok, string mensagem)
        {
            if (!ok)
                MessageBox.Show(mensagem, "prisaRa");
        }

        /// <summary>
        /// The table is returned unchanged. Callers must still test for null before using it.
        /// </summary>
        private DataTable lido(DataTable dt)
        {
            avisa(dt != null, "Não foi possível ler o banco de dados.");
            return dt;
        }

        private void atualizaAnimais()
        {
            gridAnimais.DataSource = lido(animal.getAnimais());
        }

        private void atualizaLotes()
        {
            cboLote.DataSource = lido(lote.getLotes());
            atualizaPesagens();
        }

        private void atualizaPesagens()
        {
            // With no lot selected (an empty lot list), the grid and label are cleared instead of
            // querying.
            if (cboLote.SelectedValue == null)
            {
                gridPesagens.DataSource = null;
                lblPesos.Text = "";
                return;
            }
            int cod = Convert.ToInt32(cboLote.SelectedValue);
            gridPesagens.DataSource = lido(lote.getLote(cod));
            // Three separate queries feed the label; for weighings of 350.5 and 410 it reads Total
            // 760.5, Maior 410, Menor 350.5, and a lot with no weighings shows 0 for each.
            lblPesos.Text = String.Format("Total: {0}   Maior: {1}   Menor: {2}",
                pesagem.getPesoLote(cod), pesagem.getPesoMax(cod), pesagem.getPesoMin(cod));
        }

        private void gravaAnimal(bool novo)
        {
            int nrAnimal;
            // Only the number is checked here; a non-integer stops the save before any database
            // call.
            if (!int.TryParse(txtNrAnimal.Text, out nrAnimal))
            {
                avisa(false, "Número do animal inválido.");
                return;
            }
            if (novo)
                avisa(animal.incluir(nrAnimal, txtNome.Text, txtXBov.Text, cboSexo.SelectedIndex, txtObs.Text),
                    "Não foi possível incluir o animal: o número já existe?");
            else
                avisa(animal.atualiza(nrAnimal, txtNome.Text, txtXBov.Text, cboSexo.SelectedIndex, txtObs.Text),
                    "Não foi possível alterar o animal.");
            // The grid is reloaded whether or not the save worked.
            atualizaAnimais();
        }

        private void incluirAnimal(object sender, EventArgs e)
        {
            gravaAnimal(true);
        }

        private void alterarAnimal(object sender, EventArgs e)
        {
            gravaAnimal(false);
        }

        private void buscarAnimal(object sender, EventArgs e)
        {
            // The number goes to getAnimal as typed text, unparsed, unlike gravaAnimal.
            DataTable dt = lido(animal.getAnimal(txtNrAnimal.Text));
            if (dt == null)
                return;
            if (dt.Rows.Count == 0)
            {
                avisa(false, "Animal não encontrado.");
                return;
            }
            txtNome.Text = dt.Rows[0]["nome"].ToString();
            txtXBov.Text = dt.Rows[0]["xBov"].ToString();
            // This expects the stored sexo to be 0 or 1, the only indexes the combo box has.
            cboSexo.SelectedIndex = Convert.ToInt32(dt.Rows[0]["sexo"]);
            txtObs.Text = dt.Rows[0]["obs"].ToString();
        }

        private void novoLote(object sender, EventArgs e)
        {
            avisa(lote.incluir(txtDescricao.Text), "Não foi possível criar o lote.");
            // Reloading rebinds the combo box, which also refreshes the weighing grid.
            atualizaLotes();
        }

        private void pesar(object sender, EventArgs e)
        {
            int nrAnimal;
            double peso;
            // All three inputs are required; double.TryParse uses the current culture, so the
            // decimal separator follows the system settings.
            if (cboLote.SelectedValue == null || !int.TryParse(txtNrPesagem.Text, out nrAnimal) || !double.TryParse(txtPeso.Text, out peso))
            {
                avisa(false, "Escolha um lote e informe o número do animal e o peso.");
                return;
            }
            int cod = Convert.ToInt32(cboLote.SelectedValue);
            // An existing weighing of this animal in this lot blocks a second one, so each animal
            // is weighed at most once per lot. A failed read stops without refreshing.
            DataTable repetido = lido(pesagem.buscaRepetido(nrAnimal, cod));
            if (repetido == null)
                return;
            if (repetido.Rows.Count > 0)
                avisa(false, "Este animal já foi pesado neste lote.");
            else
                avisa(pesagem.incluir(nrAnimal, dtpData.Value, cod, peso),
                    "Não foi possível incluir a pesagem: o animal está cadastrado?");
            atualizaPesagens();
        }

        private void excluirPesagem(object sender, EventArgs e)
        {
            if (gridPesagens.CurrentRow == null)
            {
                avisa(false, "Escolha uma pesagem.");
                return;
            }
            // The weighing is identified by the grid's cod column, which must keep the name given
            // by getLote.
            avisa(pesagem.excluir(Convert.ToInt32(gridPesagens.CurrentRow.Cells["cod"].Value)),
                "Não foi possível excluir a pesagem.");
            atualizaPesagens();
        }

        private void limparBanco(object sender, EventArgs e)
        {
            // Any answer other than Yes cancels.
            if (MessageBox.Show("Apagar todos os animais, lotes e pesagens?", "Limpar banco", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            // Per the tests, this one call empties animals, lots and weighings, so both lists are
            // reloaded after it.
            avisa(lote.limpaBanco(), "Não foi possível limpar o banco de dados.");
            atualizaAnimais();
            atualizaLotes();
        }
    }
}
