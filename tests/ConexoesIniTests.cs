/*
 * Tests how connection lists are saved to and read back from INI files through Funcoes and
 * IniReader, along with the list and copy helpers on ConexaoBD. Each test instance works on its
 * own temp file. Writing and reading use separate IniReader instances on that path, so the
 * assertions check what reached disk. Dispose removes the file after every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalleTra;
using Xunit;

public class ConexoesIniTests : IDisposable
{
    /// <summary>
    /// The GUID in "N" format gives each instance a distinct file name. xUnit builds a new instance
    /// per test, so every test starts without a file.
    /// </summary>
    private string sArquivo = Path.Combine(Path.GetTempPath(), "conexoes_" + Guid.NewGuid().ToString("N") + ".ini");
    private Funcoes oFuncoes = new Funcoes();

    public void Dispose()
    {
        // File.Delete does not throw for a missing file, which covers tests that never write one.
        File.Delete(sArquivo);
    }

    /// <summary>
    /// Fills every field that the round-trip assertions compare and derives BaseDados from the
    /// name, e.g. "ALFA" gives "BASE_ALFA".
    /// </summary>
    private ConexaoBD Nova_Conexao(string sNome, string sServidor)
    {
        ConexaoBD oConexaoBD = new ConexaoBD(sNome);
        oConexaoBD.TipoBancoDados = "SQLServer";
        oConexaoBD.Servidor = sServidor;
        oConexaoBD.BaseDados = "BASE_" + sNome;
        oConexaoBD.Usuario = "sa";
        oConexaoBD.Senha = "segredo";
        oConexaoBD.Port = 1433;
        return oConexaoBD;
    }

    [Fact]
    public void Salva_E_Monta_Conexoes_Ordenadas_Por_Nome()
    {
        // ZETA comes first so that loading has to reorder by name. Only ZETA gets a secondary
        // server, and ALFA is expected back with an empty string rather than null.
        List<ConexaoBD> oLista = new List<ConexaoBD> { Nova_Conexao("ZETA", "srv2"), Nova_Conexao("ALFA", "srv1") };
        oLista[0].Servidor_Secundario = "srv3";
        oFuncoes.Salva_Conexoes_Ini(new IniReader(sArquivo), oLista);

        List<ConexaoBD> oLidas = new List<ConexaoBD>();
        // A fresh IniReader on the same path makes the values come from the file written above.
        oFuncoes.Monta_Conexoes_Ini(2, new IniReader(sArquivo), oLidas);

        Assert.Equal(new[] { "ALFA", "ZETA" }, oLidas.ConvertAll(o => o.Nome));
        Assert.Equal("srv1", oLidas[0].Servidor);
        Assert.Equal("BASE_ALFA", oLidas[0].BaseDados);
        Assert.Equal("SQLServer", oLidas[0].TipoBancoDados);
        Assert.Equal("sa", oLidas[0].Usuario);
        Assert.Equal("segredo", oLidas[0].Senha);
        Assert.Equal(1433, oLidas[0].Port);
        Assert.Equal("", oLidas[0].Servidor_Secundario);
        Assert.Equal("srv3", oLidas[1].Servidor_Secundario);
        // The raw file is expected to hold this section header, so the on-disk section naming is
        // part of what the test pins down.
        Assert.Contains("[CONEXAOBD_1BASEDADOS]", File.ReadAllText(sArquivo));
    }

    [Fact]
    public void IniReader_Chaves_Ausentes_E_Regravadas()
    {
        IniReader oIni = new IniReader(sArquivo);
        // Before the file exists, a missing section or key reads as an empty string and as zero.
        Assert.Equal("", oIni.ReadString("SECAO", "CHAVE"));
        Assert.Equal(0, oIni.ReadInteger("SECAO", "CHAVE"));

        oIni.Write("SECAO", "CHAVE", "texto");
        oIni.Write("OUTRA", "NUMERO", 42);
        // The lowercase section and key are expected to replace the existing SECAO/CHAVE entry
        // rather than add one.
        oIni.Write("secao", "chave", "novo");
        oIni.Write("SECAO", "SEGUNDA", 7);

        Assert.Equal("novo", oIni.ReadString("SECAO", "CHAVE"));
        // The non-numeric value "novo" reads as 0 through ReadInteger.
        Assert.Equal(0, oIni.ReadInteger("SECAO", "CHAVE"));
        Assert.Equal(42, oIni.ReadInteger("OUTRA", "NUMERO"));
        Assert.Equal("", oIni.ReadString("OUTRA", "CHAVE"));
        // Sections and keys keep their first-insertion order, while the replaced key takes the
        // spelling of its last write.
        Assert.Equal(new[] { "[SECAO]", "chave=novo", "SEGUNDA=7", "[OUTRA]", "NUMERO=42" }, File.ReadAllLines(sArquivo));
    }

    [Fact]
    public void Lista_De_Conexoes_Busca_Adiciona_Exclui_E_Copia()
    {
        List<ConexaoBD> oLista = new List<ConexaoBD>();
        // An empty list gives null when no name is passed.
        Assert.Null(oFuncoes.BuscaConexaoBD(oLista));

        oFuncoes.AdicionaConexaoBD(oLista, "PRINCIPAL");
        oFuncoes.AdicionaConexaoBD(oLista, "RESERVA");
        // Without a name the first entry is returned; with a name the match ignores case.
        Assert.Equal("PRINCIPAL", oFuncoes.BuscaConexaoBD(oLista).Nome);
        Assert.Equal("RESERVA", oFuncoes.BuscaConexaoBD(oLista, "reserva").Nome);
        Assert.Null(oFuncoes.BuscaConexaoBD(oLista, "OUTRA"));

        // The first removal returns 0, and repeating it returns -1 once the name is gone.
        Assert.Equal(0, oFuncoes.ExcluiConexaoBD(oLista, "PRINCIPAL"));
        Assert.Equal(-1, oFuncoes.ExcluiConexaoBD(oLista, "PRINCIPAL"));
        Assert.Single(oLista);

        ConexaoBD oOriginal = Nova_Conexao("ORIGEM", "srv1");
        oOriginal.Testes = true;
        ConexaoBD oClone = oOriginal.Clone();
        Assert.NotSame(oOriginal, oClone);
        Assert.Equal("ORIGEM", oClone.Nome);
        Assert.Equal("srv1", oClone.Servidor);
        Assert.True(oClone.Testes);

        ConexaoBD oCopia = new ConexaoBD("");
        oCopia.Copia(oOriginal);
        Assert.Equal("BASE_ORIGEM", oCopia.BaseDados);

        oFuncoes.ListFree(oLista);
        Assert.Empty(oLista);
    }
}
