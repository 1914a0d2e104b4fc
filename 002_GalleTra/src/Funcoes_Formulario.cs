using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Collections;

namespace GalleTra
{
    public static class Funcoes_Formulario
    {
        public static string InputBox(string sTitle, string sDefaulValue)
        {
            return InputBox(sTitle, sDefaulValue, false);
        }

        public static string InputBox(string sTitle, string sDefaulValue, Boolean bSenha)
        {
            InputBox frmInput = new InputBox();
            frmInput.Campo_Senha = bSenha;
            frmInput.FormCaption = sTitle;
            frmInput.DefaultValue = sDefaulValue;

            // ShowDialog blocks until the form closes, so the response read next is final.
            frmInput.ShowDialog();

            string strTmp = frmInput.InputResponse;
            frmInput.Close();
            return strTmp;

        }

        public static int IndexOf(ComboBox oLista, string sPesquisa)
        {
            // A null search never matches, returning -1 the same way as not found.
            if (String.Equals(sPesquisa, null))
                return -1;

            for (int i = 0; i < oLista.Items.Count; i++)
            {
                if (String.Equals(oLista.Items[i].ToString(), sPesquisa, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        public static int IndexOf_Parcial(ComboBox oLista, string sPesquisa)
        {
            if (String.Equals(sPesquisa, null))
                return -1;

            for (int i = 0; i < oLista.Items.Count; i++)
            {
                // Returns the first item containing the text, ignoring case by upper-casing both;
                // an empty search matches the first item.
                if (oLista.Items[i].ToString().ToUpper().Contains(sPesquisa.ToUpper()))
                {
                    return i;
                }
            }

            return -1;
        }

        public static int IndexOf(CheckedListBox oLista, string sPesquisa)
        {
            for (int i = 0; i < oLista.Items.Count; i++)
            {
                if (String.Equals(oLista.Items[i].ToString(), sPesquisa, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        public static bool Contains(DataGridViewComboBoxCell ComboCell, string sPesquisa)
        {

            for (int i = 0; i < ComboCell.Items.Count; i++)
            {
                if (String.Equals(ComboCell.Items[i].ToString(), sPesquisa, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Turns off header-click sorting on every column so the row order set by code stays as it
        /// is.
        /// </summary>
        public static void Remove_Sort_DataGridView(DataGridView dtgLista)
        {
            for (int i = 0; i < dtgLista.Columns.Count; i++)
                dtgLista.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        // Esta função analisa uma instrução SQL de Insert ou Update e constrói o Array com os campos e valores
        public static bool Analise_SQL(string sLinhaSQL, ref string[] aCampos, ref string[] aValores, ref string sTabela, ref string sMensagem_Erro)
        {
            int iPos;      // Posição do caracter pesquisado
            sLinhaSQL = sLinhaSQL.Trim();           // Elimina espaços extras no início e fim da linha
            sTabela = string.Empty;                 // Inicializa a tabela
            sMensagem_Erro = string.Empty;

            if (sLinhaSQL == string.Empty)
            {
                sMensagem_Erro = "Sem instrução SQL";
                return false;
            }

            try
            {
                // Analisa se é um comando Insert válido, removendo a palavra Insert da linha
                if (String.Equals(sLinhaSQL.Substring(0, 6), "INSERT", StringComparison.OrdinalIgnoreCase))
                {
                    // .......................................................
                    // Elimina a palavra Insert e espaços a esquerda (após a palavra 'Insert')
                    // sobrando apenas a tabela e os campos/valores:
                    // INTO TABELA (
                    sLinhaSQL = sLinhaSQL.Substring(6).Trim();

                    // Analisa se segunda palavra é "INTO", e caso seja, elimina
                    if (String.Equals(sLinhaSQL.Substring(0, 4), "INTO", StringComparison.OrdinalIgnoreCase))
                        sLinhaSQL = sLinhaSQL.Substring(4).Trim();

                    // Com o INTO removido, a linha agora contém:
                    // TABELA (
                    // .......................................................
                    // Obtém o nome da Tabela alvo do Insert
                    iPos = sLinhaSQL.IndexOf('(');
                    // The table name is everything before the first "(", so "INSERT INTO T (A,B)
                    // VALUES (1,2)" gives "T".
                    sTabela = sLinhaSQL.Substring(0, iPos).Trim();  // Pega conteúdo inicial até (, e remove espaços extras
                    // .......................................................
                    // Obtém a lista de campos que devem sofrer atualização )
                    sLinhaSQL = sLinhaSQL.Substring(sTabela.Length).Trim();        // A linha da instrução agora contém (
                    // A linha da instrução agora contém: ( campos (separados por vírgula ) ) VALUES (valores (separados por vírgula) )
                    iPos = sLinhaSQL.ToUpper().IndexOf(")");                  // Obtém posição do caracter )  - Este ) encerra a lista de campos
                    string sCampos = sLinhaSQL.Substring(1, iPos - 1).Trim();      // Obtém o conteúdo da lista de campos
                    // A linha da instrução agora contém: ) VALUES ( valores (separados por vírgula) )
                    // .......................................................
                    // Elimina a palavra Values e espaços a esquerda (após a lista de campos e antes da abertura da lista de valores
                    iPos = sLinhaSQL.ToUpper().IndexOf("VALUES");                 // Obtém posição da palavra VALUES - Sempre posterior a lista de campos
                    iPos = sLinhaSQL.IndexOf('(', iPos);                          // Pega a próxima posição do caracter '(' - Abre lista de valores
                    // Takes everything after the "(" that follows VALUES, then drops the closing
                    // ")" and an optional trailing ";".
                    string sValores = sLinhaSQL.Substring(iPos + 1).Trim();       // Corta o campo valores sem o ( e remove espaços extras
                    int iTamanhoTrim = 1; // Remove ')'
                    if (sValores[sValores.Length - 1] == ';') // Remove também ';'
                        iTamanhoTrim = 2;

                    sValores = sValores.Substring(0, sValores.Length - iTamanhoTrim);

                    aCampos = sCampos.Split(',');
                    aValores = new string[aCampos.Length];
                    int i = 0;
                    while (sValores.Trim() != string.Empty)
                    {
                        // More values than fields is an error; fewer values leaves the remaining
                        // entries null.
                        if (i == aValores.Length)
                            throw new Exception("Campos e valores não tem o mesmo tamanho");

                        // Values are split at every comma, so a quoted value containing a comma is
                        // split in two and then trips the count check above.
                        if ((iPos = sValores.IndexOf(',')) >= 0)
                        {
                            aValores[i] = sValores.Substring(0, iPos);
                            sValores = sValores.Substring(iPos + 1);
                        }
                        else
                        {
                            aValores[i] = sValores;
                            sValores = string.Empty;
                        }

                        i += 1;
                    }
                }

                // ***********************************************************************

                // Analisa se é um comando Update válido
                else if (String.Equals(sLinhaSQL.Substring(0, 6), "UPDATE", StringComparison.OrdinalIgnoreCase))
                {

                    // Elimina a palavra Update e espaços a esquerda (após a palavra 'Update')
                    // sobrando apenas a tabela e os campos/valores:
                    // TABELA  SET 
                    sLinhaSQL = sLinhaSQL.Substring(6).Trim();

                    // Analisa se segunda palavra é "INTO", e caso seja, elimina
                    if (String.Equals(sLinhaSQL.Substring(0, 4), "INTO", StringComparison.OrdinalIgnoreCase))
                        sLinhaSQL = sLinhaSQL.Substring(4).Trim();

                    // Com o UPDATE removido, a linha agora contém:
                    // TABELA SET 
                    // .......................................................
                    // Obtém o nome da Tabela alvo do Update
                    iPos = sLinhaSQL.ToUpper().IndexOf(" SET ");
                    // The table must be followed by " SET " with single spaces; otherwise IndexOf
                    // gives -1 and Substring throws.
                    sTabela = sLinhaSQL.Substring(0, iPos).Trim();                  // Pega conteúdo inicial até SET, e remove espaços extras

                    // Elimina a palavra SET e espaços a esquerda (após a palavra do nome da Tabela)
                    sLinhaSQL = sLinhaSQL.Substring(iPos + 5).Trim();               // Remove SET da linha restante

                    // A linha SQL agora contém: CAMPO=VALOR 
                    // .......................................................
                    // Pesquisa campo e valor

                    int i = 0;
                    while (sLinhaSQL.Trim() != string.Empty)                        // Enquanto houver string na linha, continua
                    {
                        // Incrementa Array
                        System.Array.Resize(ref aCampos, i + 1);
                        System.Array.Resize(ref aValores, i + 1);
                        // Obtém posição do Igual
                        iPos = sLinhaSQL.IndexOf('=');
                        aCampos[i] = sLinhaSQL.Substring(0, iPos).Trim();       // Atribui a lista de campos o conteúdo antes do igual - Remove espaços extras
                        // Remove campo da linha restante
                        sLinhaSQL = sLinhaSQL.Substring(iPos + 1).Trim();
                        // A linha SQL agora contém: VALOR 
                        // .......................................................
                        // Pesquisa o valor. Como valores podem ter ( e ) e ( e ), a próxima ocorrência pode não ser o separador de campos
                        // EX: NATUREZA=EXPAND(NATUREZA,'1','SAF','4',Null,'9','F','0',Null),tamanho_cod_natureza=
                        iPos = sLinhaSQL.Substring(1).IndexOf("'");


                        // Se, apesar de termos encontrado um valor para o campo, sobrarem caracteres depois de um ( não correspondente e o campo a ser verificado for texto, procura a próxima , após o sobrar do (
                        if (sLinhaSQL[0].ToString() == "'")
                        {
                            iPos = sLinhaSQL.IndexOf(',', iPos);
                        }
                        else
                        {
                            // Fora de aspas, só a vírgula fora dos parênteses separa os campos
                            int iNivel = 0;
                            for (iPos = 0; iPos < sLinhaSQL.Length && !(sLinhaSQL[iPos] == ',' && iNivel == 0); iPos++)
                            {
                                if (sLinhaSQL[iPos] == '(')
                                    iNivel++;
                                else if (sLinhaSQL[iPos] == ')')
                                    iNivel--;
                            }
                            if (iPos == sLinhaSQL.Length)
                                iPos = -1;
                        }

                        // The last assignment ends at " WHERE" instead of a comma.
                        if (iPos == -1)
                            iPos = sLinhaSQL.ToUpper().IndexOf(" WHERE");

                        if (iPos >= 0)
                        {
                            aValores[i] = sLinhaSQL.Substring(0, iPos);
                            // Remove valor da linha e o separador , se existir
                            sLinhaSQL = sLinhaSQL.Substring(iPos + 1).Trim();
                        }
                        else
                        {
                            aValores[i] = sLinhaSQL;
                            sLinhaSQL = string.Empty;
                        }

                        // Incrementa Indice
                        i += 1;


                        // Verifica se sobrou a palavra WHERE
                        if (sLinhaSQL.ToUpper().IndexOf("WHERE") == 0)          // Valida que a string comece com where
                        {
                            // Incrementa Array
                            System.Array.Resize(ref aCampos, i + 1);
                            System.Array.Resize(ref aValores, i + 1);
                            aCampos[i] = "WHERE";                               // Só com o WHERE como campo (O.K)
                            aValores[i] = string.Empty;                         // O Valor depende da aplicação...
                                                                                // Remove WHERE da linha
                            i += 1;
                            sLinhaSQL = sLinhaSQL.Substring(5);
                        }

                    }
                }
                // ***********************************************************************
                else
                    throw new Exception("SQL não é um Insert ou Update válido");

                return true;
            }
            catch (Exception e)
            {
                sMensagem_Erro = e.Message;
            }

            return false;
        }


        public static void ClearControlValues(Control Container)
        {
            // Cria Hashtable Vazia
            Hashtable hshNao_Limpar = new Hashtable();
            ClearControlValues(Container, hshNao_Limpar);
        }

        public static void ClearControlValues(Control Container, Hashtable hshNao_Limpar)
        {
            try
            {
                // Recurses into child containers, so the whole tree is cleared; hshNao_Limpar
                // holds control names to keep.
                foreach (Control ctl in Container.Controls)
                {
                    // Exact type checks, so subclasses of these controls are left untouched.
                    if (ctl.GetType() == typeof(TextBox))
                    {
                        if (!hshNao_Limpar.Contains(ctl.Name))
                            ((TextBox)ctl).Text = string.Empty;
                    }
                    if (ctl.GetType() == typeof(NumericUpDown))
                    {
                        if (!hshNao_Limpar.Contains(ctl.Name))
                        {
                            ((NumericUpDown)ctl).Value = ((NumericUpDown)ctl).Minimum;
                            ((NumericUpDown)ctl).Text = string.Empty;
                        }
                    }

                    if (ctl.GetType() == typeof(ComboBox))
                    {
                        if (!hshNao_Limpar.Contains(ctl.Name))
                            ((ComboBox)ctl).SelectedIndex = -1;
                    }

                    if (ctl.GetType() == typeof(CheckBox))
                    {
                        if (!hshNao_Limpar.Contains(ctl.Name))
                            ((CheckBox)ctl).Checked = false;
                    }
                    if (ctl.GetType() == typeof(DateTimePicker))
                    {
                        if (!hshNao_Limpar.Contains(ctl.Name))
                            ((DateTimePicker)ctl).Text = string.Empty;
                    }

                    if (ctl.Controls.Count > 0)
                        ClearControlValues(ctl, hshNao_Limpar);
                }
            }
            catch
            {
            }
        }

        public static void TrimControlValues(Control Container)
        {
            try
            {
                foreach (Control ctl in Container.Controls)
                {
                    if (ctl.GetType() == typeof(TextBox))
                        ((TextBox)ctl).Text = (((TextBox)ctl).Text).Trim();

                    if (ctl.Controls.Count > 0)
                        TrimControlValues(ctl);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Posiciona os botões em um Painel de acordo com o tabIndex
        /// </summary>
        /// <param name="Container">Painel de botões</param>
        public static void Posiciona_Botoes(Control Container)
        {
            // Poiciona os botões de acordo com a prioridade
            int iEixoX = 0;
            int iTabIndex = 0;
            bool bOk_Posiciona = true;
            try
            {
                while (bOk_Posiciona)
                {
                    bOk_Posiciona = false;
                    for (int i = Container.Controls.Count - 1; i >= 0; i--)
                    {
                        if (Container.Controls[i].GetType() == typeof(Button))
                        {
                            if (iTabIndex == Container.Controls[i].TabIndex)
                            {
                                iTabIndex += 1;
                                bOk_Posiciona = true;
                                // Hidden buttons still use up their TabIndex but take no space.
                                if (Container.Controls[i].Visible)
                                {
                                    Container.Controls[i].Left = iEixoX;

                                    // Each button overlaps the previous one by one pixel.
                                    iEixoX += Container.Controls[i].Width - 1; //-1 pois posiciona melhor no form
                                }

                                break;
                            } // Fim de verificacao do TabIndex para posicionamento
                        } // Fim de verificacao do TabIndex
                    } // Fim de for em relacao a todos os controles do painel
                }
            }
            catch
            {
            }
        } // Fim Posiciona_Botoes

        public static string Ping(string sAddress, int iTimeOut)
        {
            // Testa o nome do servidor via Ping
            try
            {
                System.Net.NetworkInformation.Ping oPingSender = new System.Net.NetworkInformation.Ping();

                System.Net.NetworkInformation.PingOptions oPingOptions = new System.Net.NetworkInformation.PingOptions();

                oPingOptions.DontFragment = true;

                // Cria um dado que será enviado no Ping.
                string strDados = "Teste de Ping";
                byte[] bDados = System.Text.Encoding.ASCII.GetBytes(strDados);

                // Envia o Ping ao endereço, com os dados criados
                // e o timeout informado.
                System.Net.NetworkInformation.PingReply oPingReply = oPingSender.Send(sAddress, iTimeOut, bDados, oPingOptions);

                // Retorna valores relevantes
                string ret = " Status: " + oPingReply.Status;
                if (oPingReply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    ret += " Address: " + oPingReply.Address.ToString();
                    ret += " RoundTrip time: " + oPingReply.RoundtripTime;
                    // Sem opções na resposta, como no IPv6
                    if (oPingReply.Options != null)
                    {
                        ret += " Time to live: " + oPingReply.Options.Ttl;
                        ret += " Don't fragment: " + oPingReply.Options.DontFragment;
                    }
                    ret += " Buffer size: " + oPingReply.Buffer.Length;
                }

                return ret;
            }
            catch (Exception oExc)
            {
                return "Exception=" + oExc.Message;
            }
        } // Fim Ping
    }
}
