using System;
using System.Text;
using DB;

namespace GalleTra
{
    /// <summary>
    /// Holds database settings read from or written to an INI file and turns them into a connection
    /// string on Open. Live instances are counted in a static counter, as in CommandBD.
    /// </summary>
    public class ConexaoBD:BeltaroConnection
    {
        #region Variáveis Protegidas da Classe

        protected string sNome;
        protected string sTipoBancoDados;
        protected string sServidor;
        protected string sBaseDados;
        protected string sUsuario;
        protected string sSenha;
        protected int iPort;
        protected string sDescricao;
        protected bool bTestes = false;
        protected string sServidor_Secundario;

        protected static int iNumberOfInstances = 0;

        private Funcoes_Arquivos oFuncoes_Arquivos = new Funcoes_Arquivos();

		#endregion
        #region Constantes da Classe

		/// <summary>
		/// Seconds waited by the no-argument Aguarda_Reconectar.
		/// </summary>
		protected static int TEMPO_ESPERA_NOVA_CONEXAO = 15;

        #endregion

        #region Propriedades

        public static int NumberOfInstances { get { return iNumberOfInstances;}}

        public string Nome
        {
            get { return sNome; }
            set { sNome = value; }
        }

        public string TipoBancoDados
        {
            get { return sTipoBancoDados;}
            set { sTipoBancoDados = value;}
        }

        public string Servidor
        {
            get { return sServidor; }
            set { sServidor = value; }
        }

        public string BaseDados
        {
            get { return sBaseDados; }
            set { sBaseDados = value; }
        }

        public string Usuario
        {
            get { return sUsuario; }
            set { sUsuario = value; }
        }

        public string Senha
        {
            get { return sSenha; }
            set { sSenha = value; }
        }

        
        public int Port
        {
            get { return iPort; }
            set { iPort = value; }
        }

        public string Descricao
        {
            get { return sDescricao; }
            set { sDescricao = value; }
        }

        public string Servidor_Secundario
        {
            get { return sServidor_Secundario;}
            set { sServidor_Secundario = value;}
        }

        public bool Testes
        {
            get { return bTestes; }
            set { bTestes = value; }
        }

        /// <summary>
        /// Used only in the SQL Server string as Connection Timeout in seconds. It has no getter
        /// but is carried over by Copia and Clone.
        /// </summary>
        protected int iTimeOut = 9999;
        public int TimeOut
        {
            set { iTimeOut = value; }
        }


        #endregion

        #region Construtores

    

        public ConexaoBD(string sNome_Conexao)
        {
            sNome = sNome_Conexao;
            // An empty connection string makes Open build it from the fields. After the first Open
            // it is no longer empty, so later changes to Servidor, Senha and the rest do not
            // affect this instance.
            connectionstring = String.Empty;
            System.Threading.Interlocked.Increment(ref iNumberOfInstances);
        }

        #endregion

        #region Destrutores

        private bool bAtivo = true;

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // bAtivo makes the close and decrement run at most once.
            if (bAtivo) 
            {
                string sMensagem = String.Empty;
                // Pelo finalizador a conexão não é fechada: ela pode já ter sido finalizada
                if (disposing && this.IsOpen)
                    this.Close(ref sMensagem);

                System.Threading.Interlocked.Decrement(ref iNumberOfInstances);
                GC.SuppressFinalize(this);
            }
            bAtivo = false;
        }

        ~ConexaoBD()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Realiza a abertura da conexão com o banco de dados
        /// </summary>
        /// <param name="sMensagem"></param>
        public new void Open(ref string sMensagem)
        {
            sMensagem = "";
            try
            {
                // A null TipoBancoDados throws here and ends in sMensagem. A value other than the
                // two listed leaves connectiontype unchanged.
                if (this.connectionstring == String.Empty)
                {
                    switch(sTipoBancoDados.ToUpper())
                    {
                        case "SQLSERVER" :
                            this.connectiontype = BeltaroConnection.DBType.SQLServer ;
                            break;
                        case "ORACLE" :
                            this.connectiontype = BeltaroConnection.DBType.Oracle ;
                            break;
                    }

                    if (this.ConnectionType == BeltaroConnection.DBType.Oracle)
                    {
                        this.connectionstring = string.Format("Server={0};Port={1};Database={2};User ID={3};Password={4};Encoding=UNICODE;", sServidor, iPort, sBaseDados, sUsuario, sSenha);
                    }
                    else
                    {
                        // Testes forces a 1-second timeout. #SECUNDARIO# marks where a failover
                        // partner is inserted. Example: Servidor "S1" and Servidor_Secundario "S2"
                        // give "Data Source=S1;Failover Partner=S2;Network=dbmssocn;Initial
                        // Catalog=…".
                        this.connectionstring = string.Format("Data Source={0};#SECUNDARIO#Initial Catalog={1};User ID={2};Password={3};Current Language=us_english; Connection Timeout=" + (bTestes ? 1 : iTimeOut), sServidor, sBaseDados, sUsuario, sSenha);
                    }

                    if (this.ConnectionType == BeltaroConnection.DBType.SQLServer && sServidor_Secundario != null && sServidor_Secundario.Trim() != string.Empty)
                    {
                        connectionstring = connectionstring.Replace("#SECUNDARIO#", "Failover Partner=" + sServidor_Secundario + ";" + "Network=dbmssocn;");
                    }
                }
                // This runs on every Open, preset strings included, so the placeholder never
                // reaches the driver when no secondary server is set.
                connectionstring = connectionstring.Replace("#SECUNDARIO#", string.Empty);
                // Exceptions from the base Open end up in sMensagem, so callers must check the
                // message.
                base.Open(ref sMensagem);
            }
            catch (Exception e)
            {
                sMensagem = e.Message;
            }
        }

        /// <summary>
        /// Copia os valores de uma conexão BD para a outra
        /// </summary>
        /// <param name="oConexaoBD"></param>
        public void Copia(ConexaoBD oConexaoBD)
        {
            // Copies settings only; the connection string and any open connection are not copied.
            this.sNome = oConexaoBD.sNome;
            this.sTipoBancoDados = oConexaoBD.sTipoBancoDados;
            this.sServidor = oConexaoBD.sServidor;
            this.sBaseDados = oConexaoBD.sBaseDados;
            this.sUsuario = oConexaoBD.sUsuario;
            this.sSenha = oConexaoBD.sSenha;
            this.iPort = oConexaoBD.iPort;
            this.sDescricao = oConexaoBD.sDescricao;
            this.bTestes = oConexaoBD.bTestes;
            this.iTimeOut = oConexaoBD.iTimeOut;
            this.sServidor_Secundario = oConexaoBD.sServidor_Secundario;
        }

        /// <summary>
        /// Gerar um novo objeto com os valores da conexão atual
        /// </summary>
        /// <returns></returns>
        public ConexaoBD Clone()
        {
            ConexaoBD oConexao = new ConexaoBD(String.Empty);
            // Cleared so the clone builds its own string from the copied fields on its first Open.
            oConexao.ConnectionString = String.Empty;
            oConexao.Copia(this);

            return oConexao;
        }

        /// <summary>
        /// Lê os dados da conexão de um arquivo INI
        /// </summary>
        /// <param name="oIni"></param>
        /// <param name="sSecao"></param>
        public void ReadIni(IniReader oIni, string sSecao)
        {
            // Every key lives in section sSecao + "BASEDADOS"; for example "ORIGEM" reads
            // "ORIGEMBASEDADOS". Descricao, Testes and TimeOut are not read.
            sNome = oIni.ReadString(sSecao + "BASEDADOS", "NOME");
            sTipoBancoDados = oIni.ReadString(sSecao + "BASEDADOS", "TIPOBANCODADOS");
            sServidor = oIni.ReadString(sSecao + "BASEDADOS", "SERVIDOR");
            sBaseDados = oIni.ReadString(sSecao + "BASEDADOS", "BASEDADOS");
            sUsuario = oIni.ReadString(sSecao + "BASEDADOS", "USUARIO");
            sSenha = oIni.ReadString(sSecao + "BASEDADOS", "SENHA");
            iPort = oIni.ReadInteger(sSecao+ "BASEDADOS", "PORT");
            sServidor_Secundario = oIni.ReadString(sSecao + "BASEDADOS", "SERVIDOR_SECUNDARIO");
        }

        /// <summary>
        /// Escreve os dados da conexão em um arquivo texto
        /// </summary>
        /// <param name="oIni"></param>
        /// <param name="sSecao"></param>
        public void WriteIni(IniReader oIni, string sSecao)
        {
            oIni.Write(sSecao + "BASEDADOS", "NOME", sNome);
            oIni.Write(sSecao + "BASEDADOS", "TIPOBANCODADOS", sTipoBancoDados);
            oIni.Write(sSecao + "BASEDADOS", "SERVIDOR", sServidor);
            oIni.Write(sSecao + "BASEDADOS", "BASEDADOS", sBaseDados);
            oIni.Write(sSecao + "BASEDADOS", "USUARIO", sUsuario);
            oIni.Write(sSecao + "BASEDADOS", "SENHA", sSenha);
            oIni.Write(sSecao + "BASEDADOS", "PORT", iPort);
            oIni.Write(sSecao + "BASEDADOS", "SERVIDOR_SECUNDARIO", sServidor_Secundario);
            //Para garantir que eh gravado mesmo.
            oFuncoes_Arquivos.Grava_Arquivo_Texto(oIni.Filename,string.Empty);
            
        }

        /// <summary>
        /// Retorna sobre qual o tipo da coluna de data o tipo de banco de dados.
        /// </summary>
        /// <returns></returns>
        public string Tipo_Campo_Data()
        {
            return Tipo_Campo_Data(this.TipoBancoDados);
        }

        //Campo de Data
        public string Tipo_Campo_Data(string _sTipoBancoDados)
        {
            string s = " datetime";
            return s;
        }
        
        /// <summary>
        /// Retorna o caracter para formar o nome das tabelas temporarias.
        /// </summary>
        /// <param name="bInicio"></param>
        /// <returns></returns>
        public string Tabela_Temporaria(bool bInicio)
        {
            return Tabela_Temporaria(bInicio, this.TipoBancoDados);
        }

        //Tabela Temporaria
        public string Tabela_Temporaria(bool bInicio, string _sTipoBancoDados)
        {
            string s = String.Empty;

            switch (_sTipoBancoDados.ToUpper())
            {
                case "SQLSERVER" :
                    // The "#" prefix names a SQL Server local temporary table. bInicio false, or
                    // any other database type, gives an empty string.
                    s = bInicio? "#" : String.Empty ;
                    break;            
            }

            return s;
        }

        /// <summary>
        /// Retorna se teve algum erro no script executado pelo comando.
        /// </summary>
        /// <param name="iRetorno"></param>
        /// <returns></returns>
        public bool Existe_Erro(int iRetorno)
        {
            // -1 and above count as success; only values below -1 are errors.
            if (iRetorno < -1)
                return true;

            return false;
        }

        /// <summary>
        /// T faz a verificacao se o erro eh devido a violacao de PK ou UK, pois nestes casos nao irah haver retentativa.
        /// </summary>
        /// <param name="iRetorno"></param>
        /// <param name="sMensagem"></param>
        /// <returns></returns>
        public bool Registro_Duplicado(int iRetorno, string sMensagem)
        {
            // Any non-negative iRetorno returns true whatever the message. Matching is
            // case-insensitive, and the third phrase covers a Portuguese server message.
            if (iRetorno >= 0)
                return true;
            else
            {
                if ((sMensagem.ToUpper().Contains("DUPLICATE")) || (sMensagem.ToUpper().Contains("PRIMARY KEY")) || (sMensagem.ToUpper().Contains("DUPLICAR VALOR DA CHAVE VIOLA")))
                    return true;
                else
                    return false;
            }

        }

        /// <summary>
        /// Sua finaliade eh aguardar 15 segundos antes de retentar uma nova conexao e nova execucao de script.
        /// </summary>
        /// <param name="bTerminated"></param>
        public void Aguarda_Reconectar( ref bool bTerminated)
        {
            Aguarda_Reconectar(ref bTerminated, TEMPO_ESPERA_NOVA_CONEXAO);
        }

        /// <summary>
        /// It is intended to wait several seconds before retrying a new connection and executing the script.
        /// </summary>
        /// <param name="bTerminated"></param>
        /// <param name="iTempo"></param>
        public void Aguarda_Reconectar(ref bool bTerminated, int iTempo)
        {
            // The <= runs the loop iTempo + 1 times, so the default 15 waits about 16 seconds.
            // bTerminated is checked after each sleep, so a stop request is seen within about one
            // second.
            for (int i = 0; i <= iTempo; i++)
            {
                System.Threading.Thread.Sleep(1000);//Espera 1 segundo
                if (bTerminated)
                    return;
            }
        }

        /// <summary>
        /// Devolve true quando houver alguma mensagem de erro de conexao com Banco de Dados.
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <returns></returns>
        public bool DeveReexecutarTransacao(string sMensagem)
        {
            // Only SQL Server messages are matched; other types always return false. "CONNECTION"
            // alone matches any message that mentions a connection.
            switch (TipoBancoDados.ToUpper())
            {
                case "SQLSERVER":
                    if (sMensagem.ToUpper().Contains("RERUN THE TRANSACTION") ||
                        sMensagem.ToUpper().Contains("CONNECTION") ||
                        sMensagem.ToUpper().Contains("TIMEOUT EXPIRED") ||
                        sMensagem.ToUpper().Contains("THE TIMEOUT PERIOD ELAPSED") ||
                        sMensagem.ToUpper().Contains("REQUIRES AN OPEN AND AVAILABLE CONNECTION"))
                        return true;
                    break;

            }

            return false;
        }

    }
}
