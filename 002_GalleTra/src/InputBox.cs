/*
 * A small fixed-size prompt built entirely in code. The caller sets FormCaption, DefaultValue and
 * Campo_Senha before showing it, then reads InputResponse. Only the OK button's Click handler
 * fills InputResponse, while DefaultValue keeps whatever is in the box either way.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GalleTra
{
    /// <summary>
    /// Diálogo de entrada de texto de Funcoes_Formulario.InputBox, montado em código. Enter
    /// confirma (OK) e Esc cancela; cancelado, InputResponse fica "".
    /// </summary>
    public class InputBox : Form
    {
        private TextBox txtValor = new TextBox();
        private Button btnOK = new Button();
        private Button btnCancelar = new Button();
        private string sInputResponse = string.Empty;

        public string FormCaption
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        public string DefaultValue
        {
            get { return txtValor.Text; }
            set { txtValor.Text = value; }
        }

        public bool Campo_Senha
        {
            // Any mask character counts as password mode. Setting false clears it to '\0', which
            // shows plain text.
            get { return txtValor.PasswordChar != '\0'; }
            set { txtValor.PasswordChar = value ? '*' : '\0'; }
        }

        public string InputResponse
        {
            get { return sInputResponse; }
        }

        public InputBox()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(330, 80);

            txtValor.SetBounds(10, 12, 310, 20);
            btnOK.Text = "OK";
            // With DialogResult set, clicking the button closes a dialog shown with ShowDialog and
            // returns that result, so no close code is needed.
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(164, 45, 75, 25);
            btnOK.Click += delegate { sInputResponse = txtValor.Text; };
            btnCancelar.Text = "Cancelar";
            btnCancelar.DialogResult = DialogResult.Cancel;
            btnCancelar.SetBounds(245, 45, 75, 25);

            this.Controls.AddRange(new Control[] { txtValor, btnOK, btnCancelar });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancelar;
        }
    }
}
