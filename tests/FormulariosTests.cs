/*
 * Drives the WinForms helpers in Funcoes_Formulario and Funcoes against real controls, in the
 * "Formularios" collection so these tests run one after another. InputBox blocks until it is
 * closed, so its dialog is answered from a timer on the calling thread. The control-tree helpers
 * are checked on unshown or briefly shown forms. The cross-thread label update is tested with its
 * form running on a dedicated UI thread. Ping and the service wrapper cover a loopback reply and
 * an error path.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using GalleTra;
using Xunit;

[Collection("Formularios")]
public class FormulariosTests
{
    private Funcoes oFuncoes = new Funcoes();

    // Chama o InputBox e, de um timer da mesma thread, age sobre o diálogo aberto
    private string Responde(Func<string> fInputBox, Action<InputBox> oAcao)
    {
        // A WinForms timer ticks through the message loop of the thread that created it. The modal
        // dialog pumps that loop, so the callback can touch the dialog directly without Invoke.
        System.Windows.Forms.Timer oTimer = new System.Windows.Forms.Timer();
        oTimer.Interval = 50;
        oTimer.Tick += delegate
        {
            InputBox oDialogo = Application.OpenForms.OfType<InputBox>().FirstOrDefault();
            // Early ticks can fire before the dialog exists or is visible; skipping them keeps
            // polling every 50 ms.
            if (oDialogo == null || !oDialogo.Visible)
                return;
            // Stopping before acting makes the action run once, even though closing the dialog
            // pumps further messages.
            oTimer.Stop();
            oAcao(oDialogo);
        };
        oTimer.Start();
        // Blocks until the action closes the dialog; the timer is disposed only afterwards.
        string sRetorno = fInputBox();
        oTimer.Dispose();
        return sRetorno;
    }

    [Fact]
    public void InputBox_Devolve_O_Texto_Digitado()
    {
        string sTitulo = null, sInicial = null;
        char cMascara = 'x';
        string sRetorno = Responde(() => Funcoes_Formulario.InputBox("Servidor", "srv01"), oDialogo =>
        {
            TextBox oTexto = oDialogo.Controls.OfType<TextBox>().Single();
            sTitulo = oDialogo.Text;
            sInicial = oTexto.Text;
            cMascara = oTexto.PasswordChar;
            oTexto.Text = "srv02";
            ((Button)oDialogo.AcceptButton).PerformClick();
        });
        Assert.Equal("Servidor", sTitulo);
        Assert.Equal("srv01", sInicial);
        // Without the third argument, the text box is expected to have no password character.
        Assert.Equal('\0', cMascara);
        Assert.Equal("srv02", sRetorno);

        sRetorno = Responde(() => Funcoes_Formulario.InputBox("Servidor", "srv01"), oDialogo =>
        {
            oDialogo.Controls.OfType<TextBox>().Single().Text = "descartado";
            ((Button)oDialogo.CancelButton).PerformClick();
        });
        // Cancel returns an empty string even though the box text was changed.
        Assert.Equal("", sRetorno);

        sRetorno = Responde(() => Funcoes_Formulario.InputBox("Senha", "", true), oDialogo =>
        {
            TextBox oTexto = oDialogo.Controls.OfType<TextBox>().Single();
            cMascara = oTexto.PasswordChar;
            oTexto.Text = "segredo";
            ((Button)oDialogo.AcceptButton).PerformClick();
        });
        // With the password flag set, the input is masked, yet the typed text is still returned.
        Assert.NotEqual('\0', cMascara);
        Assert.Equal("segredo", sRetorno);
    }

    [Fact]
    public void Listas_E_Grades()
    {
        ComboBox oCombo = new ComboBox();
        oCombo.Items.AddRange(new object[] { "Alfa", "Beta", "Gama" });
        // IndexOf ignores case and returns -1 for a missing or null value.
        Assert.Equal(1, Funcoes_Formulario.IndexOf(oCombo, "beta"));
        Assert.Equal(-1, Funcoes_Formulario.IndexOf(oCombo, "Delta"));
        Assert.Equal(-1, Funcoes_Formulario.IndexOf(oCombo, null));
        // IndexOf_Parcial returns the first item containing the text, ignoring case: "AM" occurs
        // only in "Gama", giving index 2. The empty string matches item 0.
        Assert.Equal(2, Funcoes_Formulario.IndexOf_Parcial(oCombo, "AM"));
        Assert.Equal(0, Funcoes_Formulario.IndexOf_Parcial(oCombo, ""));
        Assert.Equal(-1, Funcoes_Formulario.IndexOf_Parcial(oCombo, "z"));
        Assert.Equal(-1, Funcoes_Formulario.IndexOf_Parcial(oCombo, null));

        CheckedListBox oCheckedList = new CheckedListBox();
        oCheckedList.Items.AddRange(new object[] { "Um", "Dois" });
        Assert.Equal(1, Funcoes_Formulario.IndexOf(oCheckedList, "DOIS"));
        Assert.Equal(-1, Funcoes_Formulario.IndexOf(oCheckedList, "Tres"));

        DataGridViewComboBoxCell oCelula = new DataGridViewComboBoxCell();
        oCelula.Items.AddRange("SQLServer", "Oracle");
        // Contains on a grid combo cell also ignores case.
        Assert.True(Funcoes_Formulario.Contains(oCelula, "oracle"));
        Assert.False(Funcoes_Formulario.Contains(oCelula, "Access"));

        DataGridView oGrade = new DataGridView();
        oGrade.Columns.Add("A", "A");
        oGrade.Columns.Add("B", "B");
        Funcoes_Formulario.Remove_Sort_DataGridView(oGrade);
        Assert.All(oGrade.Columns.Cast<DataGridViewColumn>(), c => Assert.Equal(DataGridViewColumnSortMode.NotSortable, c.SortMode));

        // Both helpers are expected to replace the combo items rather than append to them, since
        // "Alfa", "Beta" and "Gama" are gone afterwards.
        Funcoes.Bancos_Validos(oCombo);
        Assert.Equal(new[] { "SQLServer", "Oracle" }, oCombo.Items.Cast<string>());
        Funcoes.MID_Validos(oCombo);
        Assert.Equal(new[] { "MID NFe", "MID-e" }, oCombo.Items.Cast<string>());
    }

    [Fact]
    public void Limpa_Apara_E_Posiciona_Controles()
    {
        Form oForm = new Form();
        Panel oPainel = new Panel();
        Panel oInterno = new Panel();
        TextBox txtNome = new TextBox { Name = "txtNome", Text = "  Ana  " };
        TextBox txtManter = new TextBox { Name = "txtManter", Text = "fica" };
        CheckBox chkAtivo = new CheckBox { Name = "chkAtivo", Checked = true };
        ComboBox cboTipo = new ComboBox { Name = "cboTipo" };
        cboTipo.Items.AddRange(new object[] { "A", "B" });
        cboTipo.SelectedIndex = 1;
        oInterno.Controls.AddRange(new Control[] { txtNome, chkAtivo, cboTipo });
        oPainel.Controls.AddRange(new Control[] { oInterno, txtManter });

        // Trimming reaches txtNome, which sits in oInterno inside oPainel, so the walk recurses
        // into nested containers.
        Funcoes_Formulario.TrimControlValues(oPainel);
        Assert.Equal("Ana", txtNome.Text);
        // The Hashtable keys name the controls to skip. Clearing empties text, unchecks boxes and
        // sets the combo selection to -1.
        Funcoes_Formulario.ClearControlValues(oPainel, new Hashtable { { "txtManter", null } });
        Assert.Equal("", txtNome.Text);
        Assert.Equal("fica", txtManter.Text);
        Assert.False(chkAtivo.Checked);
        Assert.Equal(-1, cboTipo.SelectedIndex);
        // Without the exclusion table, every control is cleared.
        Funcoes_Formulario.ClearControlValues(oPainel);
        Assert.Equal("", txtManter.Text);

        Panel oBotoes = new Panel { Width = 400 };
        // The buttons are added out of TabIndex order and one is hidden, so positioning has to
        // order by TabIndex and pass over invisible buttons.
        Button btnSair = new Button { TabIndex = 2, Width = 60, Left = 300 };
        Button btnOculto = new Button { TabIndex = 1, Width = 70, Visible = false };
        Button btnSalvar = new Button { TabIndex = 0, Width = 80, Left = 200 };
        oBotoes.Controls.AddRange(new Control[] { btnSair, btnOculto, btnSalvar });
        oForm.Controls.Add(oBotoes);
        // Showing the form makes Visible report the real state of each button.
        oForm.Show();
        Funcoes_Formulario.Posiciona_Botoes(oBotoes);
        Assert.Equal(0, btnSalvar.Left);
        // Salvar, 80 wide, goes to 0, and Sair follows at 79 = 0 + 80 − 1. The hidden 70-wide
        // button takes no space.
        Assert.Equal(79, btnSair.Left);
        oForm.Close();
    }

    [Fact]
    public void Busca_E_Altera_Rotulos_Com_O_Formulario_Rodando()
    {
        Form oForm = new Form();
        TabControl oAbas = new TabControl();
        TabPage tabDados = new TabPage { Name = "tabDados" };
        Label lblStatus = new Label { Name = "lblStatus", Text = "Parado" };
        Button btnStatus = new Button { Name = "btnStatus" };
        tabDados.Controls.AddRange(new Control[] { lblStatus, btnStatus });
        oAbas.TabPages.Add(tabDados);
        oForm.Controls.Add(oAbas);

        // The label and the tab page are found through the TabControl, while the button is
        // expected to come back null.
        Assert.Same(lblStatus, oFuncoes.Busca_Objetos(oForm, "lblStatus"));
        Assert.Same(tabDados, oFuncoes.Busca_Objetos(oForm, "tabDados"));
        Assert.Null(oFuncoes.Busca_Objetos(oForm, "btnStatus"));
        // When the name does not resolve to a control it changes, Alterar_Valor returns false.
        Assert.False(oFuncoes.Alterar_Valor(oForm, "btnStatus", "x", Color.Red));

        // O formulário roda o laço de mensagens em sua thread; a alteração vem desta, como de um trabalhador
        ManualResetEvent oAberto = new ManualResetEvent(false);
        oForm.Shown += delegate { oAberto.Set(); };
        // Application.Run gives the form its own message loop, so Alterar_Valor is called from a
        // thread other than the form's.
        Thread oInterface = new Thread(() => Application.Run(oForm));
        oInterface.Start();
        // Waiting for Shown ensures the handle exists before Invoke is used; the 10 s bound turns
        // a hang into a failure.
        Assert.True(oAberto.WaitOne(10000));

        Assert.True(oFuncoes.Alterar_Valor(oForm, "lblStatus", "Processando", Color.Red));
        string sTexto = null;
        Color oCor = Color.Empty;
        // The label is read through Invoke so the read happens on the form's thread.
        oForm.Invoke((MethodInvoker)delegate { sTexto = lblStatus.Text; oCor = lblStatus.ForeColor; });
        Assert.Equal("Processando", sTexto);
        Assert.Equal(Color.Red, oCor);

        // Closing through Invoke ends Application.Run so the thread can be joined.
        oForm.Invoke((MethodInvoker)oForm.Close);
        Assert.True(oInterface.Join(10000));
    }

    [Fact]
    public void Ping_No_Proprio_Computador()
    {
        // Only the start of the reply is compared.
        Assert.StartsWith(" Status: Success Address: 127.0.0.1", Funcoes_Formulario.Ping("127.0.0.1", 2000));
    }

    // Sem o gerenciador de serviços do Windows, só o caminho de erro. Sob o Mono o próprio
    // construtor já esbarra no ServiceController (NotImplementedException), então o objeto é criado
    // sem ele.
    [Fact]
    public void Servicos_Devolvem_A_Mensagem_Do_Erro()
    {
        // GetUninitializedObject skips the constructor, leaving every field at its default. Start
        // and Stop are then expected to fail and report a non-empty message through the ref
        // argument.
        Services oServico = (Services)FormatterServices.GetUninitializedObject(typeof(Services));
        string sMensagem = "";
        Assert.False(oServico.Start(ref sMensagem));
        Assert.NotEqual("", sMensagem);
        sMensagem = "";
        Assert.False(oServico.Stop(ref sMensagem));
        Assert.NotEqual("", sMensagem);
        oServico.Dispose();
    }
}
