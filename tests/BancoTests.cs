/*
 * Exercises the database layer (`BeltaroConnection`, `BeltaroCommand`, `BeltaroDataReader`,
 * `BeltaroDataAdapter`, and the `ConexaoBD`, `CommandBD` and `DataAdapterBD` wrappers) against the
 * server held by the `ServidorSql` fixture. The fixture is shared by the "SqlServer" xUnit
 * collection, whose tests do not run in parallel. Most calls report failure through return values
 * (false, null, or negative counts) with the text in `sMensagem` by ref, and the tests check both.
 * Each test creates its own table name, so tests sharing the server do not clash. The later tests
 * pin SQL dialect fragments and the error-text classifiers used for retries.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using DB;
using GalleTra;
using Xunit;

[Collection("SqlServer")]
[CulturaPtBR]
public class BancoTests
{
    private ServidorSql oServidor;
    private string sMensagem = "";

    /// <summary>
    /// xUnit injects the collection's single fixture instance.
    /// </summary>
    public BancoTests(ServidorSql _oServidor)
    {
        oServidor = _oServidor;
    }

    /// <summary>
    /// Opens a connection and fails the test with the library's message if `Open` returns false.
    /// </summary>
    private BeltaroConnection Abre()
    {
        BeltaroConnection oConexao = new BeltaroConnection(oServidor.ConnectionString, "SQLServer");
        Assert.True(oConexao.Open(ref sMensagem), sMensagem);
        return oConexao;
    }

    /// <summary>
    /// -1 is accepted, because DDL reports no row count. Lower values are error codes: -2 for an
    /// undefined type and -3 for a failed statement, as checked further down.
    /// </summary>
    private int Executa(BeltaroConnection oConexao, string sSql)
    {
        int iRetorno = new BeltaroCommand(sSql, oConexao, ref sMensagem).ExecuteNonQuery(ref sMensagem);
        Assert.True(iRetorno >= -1, sMensagem);
        return iRetorno;
    }

    private ConexaoBD Nova_ConexaoBD(string sServidor)
    {
        ConexaoBD oConexaoBD = new ConexaoBD("TESTE");
        oConexaoBD.TipoBancoDados = "SQLServer";
        oConexaoBD.Servidor = sServidor;
        oConexaoBD.BaseDados = "TESTE";
        oConexaoBD.Usuario = "sa";
        oConexaoBD.Senha = "x";
        oConexaoBD.Testes = true;
        return oConexaoBD;
    }

    [Fact]
    public void Conecta_Pelo_Construtor_E_Pelos_Campos()
    {
        BeltaroConnection oConexao = new BeltaroConnection(oServidor.ConnectionString, "SQLServer");
        Assert.True(oConexao.Open(ref sMensagem), sMensagem);
        Assert.True(oConexao.IsOpen);
        Assert.Equal("TESTE", oConexao.Database);
        // Opening an already open connection returns false but leaves the message empty, so it is
        // not treated as an error.
        Assert.False(oConexao.Open(ref sMensagem));
        Assert.Equal("", sMensagem);
        Assert.True(oConexao.Close(ref sMensagem));
        // For SQLServer the exposed connection is a `SqlConnection`, and `Close` really closes it.
        Assert.Equal(ConnectionState.Closed, ((SqlConnection)oConexao.Connection).State);

        // The server is given as "host,port" to reach the fixture's port.
        ConexaoBD oConexaoBD = Nova_ConexaoBD("127.0.0.1," + oServidor.iPorta);
        oConexaoBD.Open(ref sMensagem);
        Assert.Equal("", sMensagem);
        // The built connection string carries a one-second connect timeout.
        Assert.Contains("Connection Timeout=1", oConexaoBD.ConnectionString);
        Assert.Equal(ConnectionState.Open, ((SqlConnection)oConexaoBD.Connection).State);
        // `Dispose` closes the connection as well.
        oConexaoBD.Dispose();
        Assert.False(oConexaoBD.IsOpen);
    }

    // Lê ConnectionString e ConnectionType do appSettings de outro AppDomain, o do programa que usa a biblioteca
    public class Programa_Com_AppSettings : MarshalByRefObject
    {
        /// <summary>
        /// The parameterless constructor takes its settings from the configuration. The message is
        /// appended straight after the database name, so on success the result is exactly
        /// "SQLServer True TESTE".
        /// </summary>
        public string Abre()
        {
            string sMensagem = "";
            BeltaroConnection oConexao = new BeltaroConnection();
            bool bAberta = oConexao.Open(ref sMensagem);
            string sRetorno = oConexao.ConnectionType + " " + bAberta + " " + oConexao.Database + sMensagem;
            oConexao.Close(ref sMensagem);
            return sRetorno;
        }
    }

    [Fact]
    public void Conecta_Pelo_AppSettings()
    {
        string sConfig = Path.Combine(Path.GetTempPath(), "appsettings_" + Guid.NewGuid().ToString("N") + ".config");
        File.WriteAllText(sConfig, "<configuration><appSettings><add key=\"ConnectionString\" value=\"" + oServidor.ConnectionString +
            "\" /><add key=\"ConnectionType\" value=\"SQLServer\" /></appSettings></configuration>");
        // Same ApplicationBase so the test assembly loads in the new domain, and its own
        // ConfigurationFile so `appSettings` is read from the temporary file.
        AppDomainSetup oSetup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = sConfig };
        AppDomain oDominio = AppDomain.CreateDomain("AppSettings", null, oSetup);
        try
        {
            // The class is a `MarshalByRefObject`, so `Abre` runs inside the new domain and only
            // its string crosses back.
            Programa_Com_AppSettings oPrograma = (Programa_Com_AppSettings)oDominio.CreateInstanceAndUnwrap(typeof(Programa_Com_AppSettings).Assembly.FullName, typeof(Programa_Com_AppSettings).FullName);
            Assert.Equal("SQLServer True TESTE", oPrograma.Abre());
        }
        finally
        {
            // In `finally`, so the domain is unloaded and the temporary file removed even if the
            // assertion fails.
            AppDomain.Unload(oDominio);
            File.Delete(sConfig);
        }
    }

    [Fact]
    public void Conexao_Com_Erro_Devolve_A_Mensagem()
    {
        // An unrecognised type string such as "Access" is not opened.
        BeltaroConnection oSemTipo = new BeltaroConnection(oServidor.ConnectionString, "Access");
        Assert.False(oSemTipo.Open(ref sMensagem));
        Assert.Equal("Tipo de Banco não configurado", sMensagem);
        // With no known type, `Database` reports this fixed text instead of failing.
        Assert.Equal("Banco desconhecido", oSemTipo.Database);

        ConexaoBD oOracle = Nova_ConexaoBD("127.0.0.1");
        oOracle.TipoBancoDados = "Oracle";
        oOracle.Open(ref sMensagem);
        // Only the type and the built string are checked here; the result of opening is not.
        Assert.Equal(BeltaroConnection.DBType.Oracle, oOracle.ConnectionType);
        Assert.StartsWith("Server=127.0.0.1;", oOracle.ConnectionString);

        // No server listens on that port, so opening fails with a message and leaves the
        // connection closed.
        ConexaoBD oFechada = Nova_ConexaoBD("127.0.0.1," + ServidorSql.Porta_Livre());
        oFechada.Open(ref sMensagem);
        Assert.NotEqual("", sMensagem);
        Assert.Equal(ConnectionState.Closed, ((SqlConnection)oFechada.Connection).State);

        ConexaoBD oSecundario = Nova_ConexaoBD("127.0.0.1," + oServidor.iPorta);
        oSecundario.Servidor_Secundario = "127.0.0.2";
        oSecundario.Open(ref sMensagem);
        // A secondary server adds a failover partner and forces TCP through "Network=dbmssocn".
        // Opening then reports that the feature is not supported.
        Assert.Contains("Failover Partner=127.0.0.2;Network=dbmssocn;", oSecundario.ConnectionString);
        Assert.Contains("not supported on this platform", sMensagem);

        BeltaroConnection oNaoAberta = new BeltaroConnection(oServidor.ConnectionString, "SQLServer");
        // Closing a connection that was never opened returns false with a message.
        Assert.False(oNaoAberta.Close(ref sMensagem));
        Assert.NotEqual("", sMensagem);
    }

    [Fact]
    public void Executa_Comandos()
    {
        BeltaroConnection oConexao = Abre();
        // DDL reports -1 rows affected.
        Assert.Equal(-1, Executa(oConexao, "CREATE TABLE EXECUCAO (ID INTEGER PRIMARY KEY, NOME TEXT)"));
        Assert.Equal(2, Executa(oConexao, "INSERT INTO EXECUCAO (ID, NOME) VALUES (1, 'Ana'), (2, 'Bia')"));
        Assert.Equal(1, Executa(oConexao, "UPDATE EXECUCAO SET NOME = 'Ana Maria' WHERE ID = 1"));
        // In a batch the counts add up: 1 insert + 1 delete + 2 updated rows = 4.
        Assert.Equal(4, Executa(oConexao, "INSERT INTO EXECUCAO (ID, NOME) VALUES (3, 'Cid'); DELETE FROM EXECUCAO WHERE ID = 3; UPDATE EXECUCAO SET NOME = NOME"));

        BeltaroCommand oComando = new BeltaroCommand("SELECT COUNT(*) FROM EXECUCAO", oConexao, ref sMensagem);
        // New commands start with a 600-second timeout.
        Assert.Equal(600, oComando.CommandTimeout);
        oComando.CommandTimeout = 30;
        Assert.Equal(30, oComando.CommandTimeout);
        oComando.CommandType = CommandType.StoredProcedure;
        Assert.Equal(CommandType.StoredProcedure, oComando.CommandType);
        oComando.CommandType = CommandType.Text;
        oComando.Prepare();
        Assert.Equal(2, oComando.ExecuteScalar(ref sMensagem));

        // `SQL` swaps the text on the same command, which can be executed again.
        oComando.SQL = "SELECT NOME FROM EXECUCAO WHERE ID = 1";
        Assert.Equal("Ana Maria", oComando.ExecuteScalar(ref sMensagem));

        oComando.SQL = "INSERT INTO NAO_EXISTE VALUES (1)";
        // A failing statement returns -3 with the provider's error text, and `ExecuteScalar` and
        // `ExecuteReader` return null rather than throwing.
        Assert.Equal(-3, oComando.ExecuteNonQuery(ref sMensagem));
        Assert.Contains("no such table: NAO_EXISTE", sMensagem);
        Assert.Null(oComando.ExecuteScalar(ref sMensagem));
        Assert.Contains("no such table", sMensagem);
        Assert.Null(oComando.ExecuteReader(ref sMensagem));

        // `NumberOfInstances` is static: construction adds one and `Dispose` takes it back.
        int iInstancias = CommandBD.NumberOfInstances;
        CommandBD oCommandBD = new CommandBD("INSERT INTO EXECUCAO (ID, NOME) VALUES (4, 'Dan')", oConexao);
        Assert.Equal(iInstancias + 1, CommandBD.NumberOfInstances);
        Assert.Equal(1, oCommandBD.ExecuteNonQuery(ref sMensagem));
        oCommandBD.SQL = "SELECT COUNT(*) FROM EXECUCAO";
        Assert.Equal(3, oCommandBD.ExecuteScalar(ref sMensagem));
        oCommandBD.Dispose();
        Assert.Equal(iInstancias, CommandBD.NumberOfInstances);

        // A command on a connection of unknown type returns -2 without touching the database.
        BeltaroCommand oSemTipo = new BeltaroCommand("SELECT 1", new BeltaroConnection("", "Access"), ref sMensagem);
        Assert.Equal(-2, oSemTipo.ExecuteNonQuery(ref sMensagem));
        Assert.Equal("Tipo de Conexão não definida", sMensagem);
        oConexao.Close(ref sMensagem);
    }

    [Fact]
    public void Le_Com_BeltaroDataReader()
    {
        BeltaroConnection oConexao = Abre();
        Executa(oConexao, "CREATE TABLE LEITURA (ID INTEGER, NOME TEXT, VALOR REAL, ATIVO INTEGER, DATA TEXT, OBS TEXT, GRANDE INTEGER)");
        // GRANDE holds 5,000,000,000, above int.MaxValue (2,147,483,647), so the reader must type
        // that column as long.
        Executa(oConexao, "INSERT INTO LEITURA VALUES (1, 'Ana', 10.5, 1, '01/02/2024', NULL, 5000000000), (2, 'Bia', 20, 0, '03/04/2024', 'obs', 1), (3, 'Cid', 30.25, 1, '05/06/2024', NULL, 2)");

        BeltaroDataReader oLeitor = new BeltaroCommand("SELECT ID, NOME, VALOR, ATIVO, DATA, OBS, GRANDE FROM LEITURA ORDER BY ID", oConexao, ref sMensagem).ExecuteReader(ref sMensagem);
        Assert.True(oLeitor.HasRows);
        Assert.Equal(7, oLeitor.FieldCount);
        Assert.True(oLeitor.Read());
        Assert.Equal(1, oLeitor.GetInteger("ID"));
        Assert.Equal(1, oLeitor.GetIntValue("ID"));
        // For NULL, `GetIntValue` gives int.MinValue while `GetInteger` gives 0 and `GetString`
        // gives "".
        Assert.Equal(int.MinValue, oLeitor.GetIntValue("OBS"));
        Assert.Equal(0, oLeitor.GetInteger("OBS"));
        Assert.Equal("", oLeitor.GetString("OBS"));
        // A table-qualified column name is accepted.
        Assert.Equal("Ana", oLeitor.GetString("LEITURA.NOME"));
        Assert.Equal(10.5, oLeitor.GetDouble("VALOR"));
        Assert.Equal(10.5m, oLeitor.GetDecimal("VALOR"));
        Assert.Equal(5000000000L, oLeitor.GetLong("GRANDE"));
        Assert.True(oLeitor.GetBoolean("ATIVO"));
        // The text date is read day first: "01/02/2024" is 1 February. Text that is not a date
        // gives DateTime.MinValue.
        Assert.Equal(new DateTime(2024, 2, 1), oLeitor.GetDate("DATA"));
        Assert.Equal(DateTime.MinValue, oLeitor.GetDate("NOME"));
        Assert.Equal("NOME", oLeitor.GetName(1));
        Assert.Equal(typeof(int), oLeitor.GetFieldType(0));
        Assert.Equal(typeof(long), oLeitor.GetFieldType(6));
        Assert.Equal(typeof(double), oLeitor.GetFieldType(2));
        Assert.Equal(typeof(string), oLeitor.GetFieldType(1));
        Assert.Equal(1, oLeitor.GetValue(0));
        Assert.Equal("Ana", oLeitor.GetString(1));
        Assert.Equal(new[] { "ID", "NOME", "VALOR", "ATIVO", "DATA", "OBS", "GRANDE" }, oLeitor.GetRowTitles());
        // Row values are culture-formatted strings, so 10.5 becomes "10,5" and NULL becomes "".
        Assert.Equal(new[] { "1", "Ana", "10,5", "1", "01/02/2024", "", "5000000000" }, oLeitor.GetRowValues());
        Hashtable oHash = oLeitor.GetHashValues();
        Assert.Equal("Ana", oHash["NOME"]);
        // The hash keeps raw values, so NULL stays `DBNull.Value` there.
        Assert.Equal(DBNull.Value, oHash["OBS"]);
        Assert.Equal(10.5, oLeitor.GetHashValues_ToUpper()["VALOR"]);
        Assert.Equal(new object[] { 1, "Ana", 10.5, 1, "01/02/2024", DBNull.Value, 5000000000L }, oLeitor.GetArrayValues().ToArray());
        Assert.Equal("Ana", oLeitor.Value("NOME"));
        // Lookups by name are case-sensitive: "nome" finds nothing.
        Assert.Null(oLeitor.Value("nome"));
        Assert.Equal("Ana", oLeitor.String("NOME"));
        Assert.Equal(1, oLeitor.Int("ID"));

        // After reading row 1, Skip(1) lands on row 2.
        Assert.True(oLeitor.Skip(1));
        Assert.Equal("Bia", oLeitor.GetString("NOME"));
        Assert.False(oLeitor.GetBoolean("ATIVO"));
        // `GetDataTable` copies only the rows after the current one, so the table holds just the
        // third row.
        DataTable oResto = oLeitor.GetDataTable();
        Assert.Single(oResto.Rows);
        Assert.Equal("Cid", oResto.Rows[0]["NOME"]);
        Assert.True(oLeitor.Skip(5));
        oLeitor.Close();

        oLeitor = new BeltaroCommand("SELECT ID, NOME FROM LEITURA ORDER BY ID", oConexao, ref sMensagem).ExecuteReader(ref sMensagem);
        // Skipping 1 and taking 1 copies row 2 with its int column type. The reader then stays
        // positioned so the next `Read` gives row 3.
        DataTable oFaixa = oLeitor.GetDataTable(1, 1);
        Assert.Single(oFaixa.Rows);
        Assert.Equal(2, oFaixa.Rows[0]["ID"]);
        Assert.Equal(typeof(int), oFaixa.Columns["ID"].DataType);
        Assert.True(oLeitor.Read());
        Assert.Equal(3, oLeitor.GetInteger("ID"));
        oLeitor.Close();

        oLeitor = new BeltaroCommand("SELECT ID FROM LEITURA WHERE ID > 99", oConexao, ref sMensagem).ExecuteReader(ref sMensagem);
        Assert.False(oLeitor.HasRows);
        Assert.Empty(oLeitor.GetDataTable().Columns);
        // Reading by index before `Read` throws an error that mentions Read(), while reading by
        // name returns null.
        Exception oErro = Assert.Throws<Exception>(() => oLeitor.GetValue(0));
        Assert.Contains("Read()", oErro.Message);
        Assert.Null(oLeitor.GetValue("ID"));
        oLeitor.Close();

        // With `ExecuteReaderClose`, the connection stays open while reading and closes together
        // with the reader.
        oLeitor = new BeltaroCommand("SELECT ID FROM LEITURA", oConexao, ref sMensagem).ExecuteReaderClose(ref sMensagem);
        Assert.True(oLeitor.Read());
        Assert.Equal(ConnectionState.Open, ((SqlConnection)oConexao.Connection).State);
        oLeitor.Close();
        Assert.Equal(ConnectionState.Closed, ((SqlConnection)oConexao.Connection).State);
    }

    [Fact]
    public void Preenche_DataSet()
    {
        BeltaroConnection oConexao = Abre();
        Executa(oConexao, "CREATE TABLE PREENCHE (ID INTEGER, NOME TEXT)");
        Executa(oConexao, "INSERT INTO PREENCHE VALUES (1, 'Ana'), (2, 'Bia')");

        DataSet oDados = new DataSet();
        BeltaroDataAdapter oAdapter = new BeltaroDataAdapter("SELECT ID, NOME FROM PREENCHE ORDER BY ID", oConexao);
        oAdapter.Fill(oDados);
        Assert.Equal(2, oDados.Tables[0].Rows.Count);
        Assert.Equal("Bia", oDados.Tables[0].Rows[1]["NOME"]);

        oAdapter.SQL = "SELECT NOME FROM PREENCHE WHERE ID = 1";
        oAdapter.CommandTimeout = 15;
        Assert.Equal(15, oAdapter.CommandTimeout);
        // A second Fill with a name adds a separate table "NOMEADA" to the same DataSet.
        oAdapter.Fill(oDados, "NOMEADA");
        Assert.Equal("Ana", oDados.Tables["NOMEADA"].Rows[0]["NOME"]);

        DataSet oDadosBD = new DataSet();
        // The `DataAdapterBD` Fill reports errors through the message instead of throwing.
        new DataAdapterBD("SELECT ID FROM PREENCHE", oConexao).Fill(oDadosBD, ref sMensagem);
        Assert.Equal("", sMensagem);
        Assert.Equal(2, oDadosBD.Tables[0].Rows.Count);

        new DataAdapterBD("SELECT ID FROM NAO_EXISTE", oConexao).Fill(new DataSet(), ref sMensagem);
        Assert.Contains("no such table: NAO_EXISTE", sMensagem);
        oConexao.Close(ref sMensagem);
    }

    [Fact]
    public void Transacao_Desfeita_E_Confirmada()
    {
        BeltaroConnection oConexao = Abre();
        Executa(oConexao, "CREATE TABLE TRANSACAO (ID INTEGER)");

        oConexao.BeginTransaction("T1", ref sMensagem);
        Assert.Equal("", sMensagem);
        Assert.Equal(1, Executa(oConexao, "INSERT INTO TRANSACAO VALUES (1)"));
        // After rollback the insert is gone and `Transaction` is cleared to null.
        oConexao.RollbackTransaction(ref sMensagem);
        Assert.Equal("", sMensagem);
        Assert.Null(oConexao.Transaction);
        Assert.Equal(0, new BeltaroCommand("SELECT COUNT(*) FROM TRANSACAO", oConexao, ref sMensagem).ExecuteScalar(ref sMensagem));

        oConexao.BeginTransaction("T2", ref sMensagem);
        Assert.Equal(1, Executa(oConexao, "INSERT INTO TRANSACAO VALUES (2)"));
        oConexao.CommitTransaction(ref sMensagem);
        Assert.Equal("", sMensagem);

        // Confirmar com um leitor aberto falha, e a transação segue aberta para ser confirmada
        oConexao.BeginTransaction("T3", ref sMensagem);
        Assert.Equal(1, Executa(oConexao, "INSERT INTO TRANSACAO VALUES (3)"));
        BeltaroDataReader oLeitor = new BeltaroCommand("SELECT ID FROM TRANSACAO", oConexao, ref sMensagem).ExecuteReader(ref sMensagem);
        // Committing while a reader is open fails, so the reader must be closed before the commit
        // succeeds.
        oConexao.CommitTransaction(ref sMensagem);
        Assert.Contains("open DataReader", sMensagem);
        oLeitor.Close();
        oConexao.CommitTransaction(ref sMensagem);
        Assert.Equal("", sMensagem);
        oConexao.Close(ref sMensagem);

        BeltaroConnection oOutra = Abre();
        // A fresh connection sees 3, so the retried commit persisted.
        Assert.Equal(3, new BeltaroCommand("SELECT MAX(ID) FROM TRANSACAO", oOutra, ref sMensagem).ExecuteScalar(ref sMensagem));

        // Committing with no open transaction reports an error in the message.
        oOutra.CommitTransaction(ref sMensagem);
        Assert.NotEqual("", sMensagem);
        oOutra.Close(ref sMensagem);
    }

    [Fact]
    public void Select_Com_Top_E_Nolock_Limita_As_Linhas()
    {
        BeltaroConnection oConexao = Abre();
        Executa(oConexao, "CREATE TABLE LIMITE (ID INTEGER)");
        Executa(oConexao, "INSERT INTO LIMITE VALUES (1), (2), (3), (4)");

        DataSet oDados = new DataSet();
        // The helpers return padded fragments, so this concatenates to "SELECT TOP 2 ID FROM
        // LIMITE with(nolock) ORDER BY ID DESC": the two highest IDs, 4 first.
        new BeltaroDataAdapter("SELECT" + oConexao.Limite_Registros_Inicio(2) + "ID FROM LIMITE" + oConexao.FormataNoLockBanco() + "ORDER BY ID DESC" + oConexao.Limite_Registros_Fim(2), oConexao).Fill(oDados);
        Assert.Equal(2, oDados.Tables[0].Rows.Count);
        Assert.Equal(4, oDados.Tables[0].Rows[0]["ID"]);
        oConexao.Close(ref sMensagem);
    }

    [Fact]
    public void Regras_De_Dialeto_E_De_Erro()
    {
        BeltaroConnection oSqlServer = new BeltaroConnection("", "SQLServer");
        BeltaroConnection oOracle = new BeltaroConnection("", "Oracle");
        // SQL Server limits with TOP at the start, while Oracle type gets LIMIT at the end and no
        // lock hint.
        Assert.Equal(" TOP 10 ", oSqlServer.Limite_Registros_Inicio(10));
        Assert.Equal("", oSqlServer.Limite_Registros_Fim(10));
        Assert.Equal(" with(nolock) ", oSqlServer.FormataNoLockBanco());
        Assert.Equal("", oOracle.Limite_Registros_Inicio(10));
        Assert.Equal(" LIMIT 10 ", oOracle.Limite_Registros_Fim(10));
        Assert.Equal("", oOracle.FormataNoLockBanco());
        // A pool timeout is classed as needing a thread restart. Other errors are not.
        Assert.True(oSqlServer.Reinicar_Thread("Timeout obtaining a connection from the pool"));
        Assert.False(oSqlServer.Reinicar_Thread("Invalid object name"));

        ConexaoBD oConexaoBD = new ConexaoBD("TESTE");
        oConexaoBD.TipoBancoDados = "SQLServer";
        // True yields the "#" prefix for a temporary table on SQL Server. False, or the Oracle
        // type, yields nothing.
        Assert.Equal("#", oConexaoBD.Tabela_Temporaria(true));
        Assert.Equal("", oConexaoBD.Tabela_Temporaria(false));
        Assert.Equal("", oConexaoBD.Tabela_Temporaria(false, "Oracle"));
        Assert.Equal(" datetime", oConexaoBD.Tipo_Campo_Data());
        // -3 counts as an error. -1 does not.
        Assert.True(oConexaoBD.Existe_Erro(-3));
        Assert.False(oConexaoBD.Existe_Erro(-1));
        // Code 1 with an empty message counts as a duplicate. For -3 it depends on primary-key or
        // duplicate-key text.
        Assert.True(oConexaoBD.Registro_Duplicado(1, ""));
        Assert.True(oConexaoBD.Registro_Duplicado(-3, "Violation of PRIMARY KEY constraint"));
        Assert.True(oConexaoBD.Registro_Duplicado(-3, "Cannot insert duplicate key"));
        Assert.False(oConexaoBD.Registro_Duplicado(-3, "Invalid column name"));
        // Timeouts and rerun requests ask for a retry on SQL Server, but not when the type is
        // Oracle.
        Assert.True(oConexaoBD.DeveReexecutarTransacao("Timeout expired."));
        Assert.True(oConexaoBD.DeveReexecutarTransacao("Rerun the transaction."));
        Assert.False(oConexaoBD.DeveReexecutarTransacao("Invalid column name"));
        oConexaoBD.TipoBancoDados = "Oracle";
        Assert.False(oConexaoBD.DeveReexecutarTransacao("Timeout expired."));

        bool bTerminated = true;
        DateTime dtInicio = DateTime.Now;
        // With the terminated flag already set, the wait returns well before the 15 given.
        oConexaoBD.Aguarda_Reconectar(ref bTerminated, 15);
        Assert.True(DateTime.Now.Subtract(dtInicio).TotalSeconds < 5);

        Funcoes oFuncoes = new Funcoes();
        // Only the Portuguese closed-connection text matches. "Connection closed" does not.
        Assert.True(oFuncoes.Conexao_Fechada("O estado atual da conexão é fechada."));
        Assert.False(oFuncoes.Conexao_Fechada("Connection closed"));
        int iTentativas = 0;
        // Matching is case-sensitive, on the uppercase text only. Each match adds one attempt: one
        // true and two false leave 1.
        Assert.True(oFuncoes.Erro_Tratado_Reprocessar("INVALID ATTEMPT TO CALL READ WHEN READER IS CLOSED.", ref iTentativas));
        Assert.False(oFuncoes.Erro_Tratado_Reprocessar("Invalid attempt to call Read when reader is closed.", ref iTentativas));
        Assert.False(oFuncoes.Erro_Tratado_Reprocessar("", ref iTentativas));
        Assert.Equal(1, iTentativas);
    }
}
