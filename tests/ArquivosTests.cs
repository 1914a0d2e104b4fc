/*
 * Checks the file helpers end to end: `Compactar` zips and unzips files and folders (read back
 * with Ionic.Zip), `Funcoes_Arquivos` lists, renames, copies, reads and writes files, `Funcoes`
 * reports sizes, dates, versions and standard folders, and `GravaLog` writes daily logs. xUnit
 * builds a new instance for each test, so every test gets its own temporary folder from the
 * constructor, and `Dispose` removes that folder afterwards. `Cria` seeds files with chosen
 * last-write times, which the age-based selections depend on. The calls report failures through
 * the shared `sMensagem` by ref, and the asserts pass it along so a failure shows the library's
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GalleTra;
using Ionic.Zip;
using Xunit;

[CulturaPtBR]
public class ArquivosTests : IDisposable
{
    /// <summary>
    /// The folder ends with a separator, so every path below is built by plain concatenation, as in
    /// `sPasta + "nota.txt"`.
    /// </summary>
    private string sPasta = Path.Combine(Path.GetTempPath(), "arquivos_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
    private Compactar oCompactar = new Compactar();
    private Funcoes_Arquivos oArquivos = new Funcoes_Arquivos();
    private Funcoes oFuncoes = new Funcoes();
    /// <summary>
    /// This is filled by the ref parameters and never reset between calls, so a check for a
    /// non-empty message only holds right after a failing call.
    /// </summary>
    private string sMensagem = "";

    public ArquivosTests()
    {
        Directory.CreateDirectory(sPasta);
    }

    public void Dispose()
    {
        // The delete is recursive, so subfolders and zips created by a test go too.
        Directory.Delete(sPasta, true);
    }

    /// <summary>
    /// The path may contain separators, so the parent folders are created first. The time is set
    /// after writing, because writing would overwrite it with the current time. Returns the full
    /// path.
    /// </summary>
    private string Cria(string sNome, string sConteudo, DateTime dtData)
    {
        string sArquivo = sPasta + sNome;
        Directory.CreateDirectory(Path.GetDirectoryName(sArquivo));
        File.WriteAllText(sArquivo, sConteudo);
        File.SetLastWriteTime(sArquivo, dtData);
        return sArquivo;
    }

    [Fact]
    public void Compacta_Com_Senha_E_Descompacta()
    {
        Cria("nota.txt", "conteudo da nota", DateTime.Now);
        // Compressing with a password replaces the extension (nota.txt becomes nota.zip) and
        // removes the source.
        Assert.True(oCompactar.Compactar_Arquivo(ref sMensagem, sPasta, "nota.txt", "segredo"), sMensagem);
        Assert.False(File.Exists(sPasta + "nota.txt"));
        Assert.True(File.Exists(sPasta + "nota.zip"));

        // Extracting without the password returns false, leaves text in `sMensagem` and writes no
        // file.
        Assert.False(oCompactar.Descompactar_Arquivos(ref sMensagem, sPasta + "nota.zip", sPasta + "sem_senha"));
        Assert.NotEqual("", sMensagem);
        Assert.False(File.Exists(sPasta + "sem_senha" + Path.DirectorySeparatorChar + "nota.txt"));

        Assert.True(oCompactar.Descompactar_Arquivos(ref sMensagem, sPasta + "nota.zip", sPasta + "saida", "segredo"), sMensagem);
        Assert.Equal("conteudo da nota", File.ReadAllText(sPasta + "saida" + Path.DirectorySeparatorChar + "nota.txt"));
    }

    [Fact]
    public void Compacta_Mantendo_Extensao_E_Origem()
    {
        Cria("lote.xml", "<lote/>", DateTime.Now);
        Cria("lote.zip", "zip anterior", DateTime.Now);
        // With these arguments the source stays and ".zip" is appended to the full name, giving
        // lote.xml.zip, so the existing lote.zip is left alone.
        Assert.True(oCompactar.Compactar_Arquivo(ref sMensagem, sPasta, "lote.xml", ".zip", "", false, true), sMensagem);
        Assert.True(File.Exists(sPasta + "lote.xml"));
        Assert.True(oCompactar.Descompactar_Arquivos(ref sMensagem, sPasta + "lote.xml.zip", sPasta + "saida"), sMensagem);
        Assert.Equal("<lote/>", File.ReadAllText(sPasta + "saida" + Path.DirectorySeparatorChar + "lote.xml"));

        // Sem manter a extensão, um zip anterior de mesmo nome é renomeado antes
        Assert.True(oCompactar.Compactar_Arquivo(ref sMensagem, sPasta, "lote.xml", "", false), sMensagem);
        // The old lote.zip moves to the first free numbered name, the same `_00000` pattern that
        // `Pesquisa_Nome_Valido` produces.
        Assert.Equal("zip anterior", File.ReadAllText(sPasta + "lote_00000.zip"));
        Assert.True(ZipFile.IsZipFile(sPasta + "lote.zip"));

        // A missing source gives false and a message instead of an exception.
        Assert.False(oCompactar.Compactar_Arquivo(ref sMensagem, sPasta, "nao_existe.txt", ""));
        Assert.NotEqual("", sMensagem);
    }

    [Fact]
    public void Compacta_Pastas_Inteiras()
    {
        Cria("PASTA" + Path.DirectorySeparatorChar + "a.txt", "A", DateTime.Now);
        Cria("PASTA" + Path.DirectorySeparatorChar + "b.txt", "B", DateTime.Now);
        // The folder is zipped into a sibling PASTA.zip with its files at the zip root, and the
        // folder is deleted.
        Assert.True(oCompactar.Compactar_Arquivos(ref sMensagem, sPasta + "PASTA", ""), sMensagem);
        Assert.False(Directory.Exists(sPasta + "PASTA"));
        using (ZipFile oZip = ZipFile.Read(sPasta + "PASTA.zip"))
            Assert.Equal(new[] { "a.txt", "b.txt" }, oZip.EntryFileNames.OrderBy(s => s).ToArray());

        Cria("ANTIGAS" + Path.DirectorySeparatorChar + "VELHA" + Path.DirectorySeparatorChar + "v.txt", "V", DateTime.Now);
        Cria("ANTIGAS" + Path.DirectorySeparatorChar + "NOVA" + Path.DirectorySeparatorChar + "n.txt", "N", DateTime.Now);
        // Creating v.txt touched VELHA's time, so its date is pushed back afterwards to make it
        // older than the cutoff.
        Directory.SetLastWriteTime(sPasta + "ANTIGAS" + Path.DirectorySeparatorChar + "VELHA", new DateTime(2020, 1, 1));
        // Only subfolders last written before the cutoff are zipped and removed. NOVA was written
        // today and stays as it is.
        Assert.True(oCompactar.Compactar_Pastas_Antigas(ref sMensagem, sPasta + "ANTIGAS", new DateTime(2021, 1, 1)), sMensagem);
        Assert.True(File.Exists(sPasta + "ANTIGAS" + Path.DirectorySeparatorChar + "VELHA.zip"));
        Assert.False(Directory.Exists(sPasta + "ANTIGAS" + Path.DirectorySeparatorChar + "VELHA"));
        Assert.True(Directory.Exists(sPasta + "ANTIGAS" + Path.DirectorySeparatorChar + "NOVA"));
    }

    [Fact]
    public void Compacta_Arquivos_Antigos_Por_Extensao()
    {
        DateTime dtVelho = new DateTime(2020, 1, 1);
        Cria("a.log", "a", dtVelho);
        Cria("b.ini", "b", dtVelho);
        Cria("c.xml", "c", new DateTime(2021, 1, 1));
        Cria("d.txt", "d", dtVelho);
        Cria("e.log", "e", DateTime.Now);
        Cria("logexparq" + Path.DirectorySeparatorChar + "f.log", "f", dtVelho);

        // Each old .log, .ini and .xml file is zipped on its own under its own name. c.xml's date
        // is exactly the cutoff and it is still zipped. d.txt is old but .txt is not selected.
        // e.log is recent. f.log shows that the logexparq subfolder is included.
        Assert.True(oCompactar.Compactar_Arquivos_Antigos(ref sMensagem, sPasta, new DateTime(2021, 1, 1)), sMensagem);
        Assert.Equal(new[] { "a.zip", "b.zip", "c.zip", "d.txt", "e.log", "logexparq" + Path.DirectorySeparatorChar + "f.zip" },
            Directory.GetFiles(sPasta, "*", SearchOption.AllDirectories).Select(s => s.Substring(sPasta.Length)).OrderBy(s => s).ToArray());
    }

    [Fact]
    public void Cria_Zip_Em_Memoria_E_Lista_De_Arquivos()
    {
        // The zip is built in memory from a name-to-content map and comes back as a byte array.
        byte[] aZip = oCompactar.CriarArquivoZip(ref sMensagem, new Dictionary<string, string> { { "a.xml", "<a>ç</a>" }, { "b.xml", "<b/>" } });
        using (ZipFile oZip = ZipFile.Read(new MemoryStream(aZip)))
        {
            MemoryStream oConteudo = new MemoryStream();
            oZip["a.xml"].Extract(oConteudo);
            // Decoding as UTF-8 must give back "ç", so entry content is stored as UTF-8.
            Assert.Equal("<a>ç</a>", Encoding.UTF8.GetString(oConteudo.ToArray()));
            Assert.Equal(2, oZip.Count);
        }

        Cria("SAT" + Path.DirectorySeparatorChar + "x.sat", "X", DateTime.Now);
        Cria("SAT" + Path.DirectorySeparatorChar + "SUB" + Path.DirectorySeparatorChar + "y.sat", "Y", DateTime.Now);
        string sSat = sPasta + "SAT" + Path.DirectorySeparatorChar;
        // The zip is written inside the given folder, not in its parent, and covers its
        // subfolders.
        Assert.True(oCompactar.Compactar_Lista_Arquivos(ref sMensagem, sSat, "lote", ".zip"), sMensagem);
        Assert.True(File.Exists(sSat + "lote.zip"));
        Assert.False(File.Exists(sPasta + "lote.zip"));
        // Entries keep their relative path with forward slashes. The ordinal sort puts "SUB/y.sat"
        // before "x.sat" because uppercase sorts first.
        using (ZipFile oZip = ZipFile.Read(sSat + "lote.zip"))
            Assert.Equal(new[] { "SUB/y.sat", "x.sat" }, oZip.EntryFileNames.OrderBy(s => s, StringComparer.Ordinal).ToArray());
    }

    [Fact]
    public void Relaciona_Arquivos_Classificados()
    {
        Cria("c.txt", "", new DateTime(2021, 1, 1));
        Cria("a.txt", "", new DateTime(2022, 1, 1));
        Cria("b.txt", "", new DateTime(2020, 1, 1));
        Cria("x.log", "", new DateTime(2020, 1, 1));
        Directory.CreateDirectory(sPasta + "SUB");

        // Only bare file names are returned, not full paths.
        Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, oArquivos.Relacao_Arquivos(sPasta, "*.txt").OrderBy(s => s).ToArray());
        // Results for several patterns are combined: three .txt plus one .log give 4.
        Assert.Equal(4, oArquivos.Relacao_Arquivos(sPasta, new[] { "*.txt", "*.log" }).Count);
        Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, oArquivos.Relacao_Arquivos_Classificada(sPasta, "*.txt", Funcoes.iCLASSIFICACAO_NOME));
        // Ascending by last-write time: b (2020), c (2021), a (2022).
        Assert.Equal(new[] { "b.txt", "c.txt", "a.txt" }, oArquivos.Relacao_Arquivos_Classificada(sPasta, "*.txt", Funcoes.iCLASSIFICACAO_DATA));
        // The optional flag prefixes each name with its time as yyyyMMddHHmmssfff, 17 digits:
        // 2020-01-01 00:00:00.000 gives "20200101000000000".
        Assert.Equal("20200101000000000b.txt", oArquivos.Relacao_Arquivos_Classificada(sPasta, "*.txt", Funcoes.iCLASSIFICACAO_DATA, true)[0]);
        // A missing folder yields an empty list rather than an exception.
        Assert.Empty(oArquivos.Relacao_Arquivos(sPasta + "nao_existe", "*.txt"));
        Assert.Equal(new[] { sPasta + "SUB" }, oArquivos.Relacao_Diretorios(sPasta));

        // Files before 2021-06-01 are deleted (b from 2020, c from 2021-01-01) and the count is
        // returned. a.txt from 2022 survives.
        Assert.Equal(2, oArquivos.Apaga_Arquivos_Antigos(sPasta, "*.txt", new DateTime(2021, 6, 1)));
        // SUB got the current time when it was created, so it is backdated to qualify.
        Directory.SetLastWriteTime(sPasta + "SUB", new DateTime(2020, 1, 1));
        // The extra flag also removes old subfolders and counts them: x.log plus SUB give 2. a.txt
        // is too recent.
        Assert.Equal(2, oArquivos.Apaga_Arquivos_Antigos(sPasta, "*.*", new DateTime(2021, 6, 1), true));
        Assert.Equal(new[] { "a.txt" }, oArquivos.Relacao_Arquivos(sPasta, "*"));
        Assert.Empty(oArquivos.Relacao_Diretorios(sPasta));
    }

    [Fact]
    public void Renomeia_Para_Nomes_Livres()
    {
        string sXml = Cria("a.xml", "1", DateTime.Now);
        Assert.Equal(sPasta + "livre.xml", oArquivos.Pesquisa_Nome_Valido(sPasta + "livre.xml"));
        // An existing file gets `_00000` inserted before the extension.
        Assert.Equal(sPasta + "a_00000.xml", oArquivos.Pesquisa_Nome_Valido(sXml));
        // With false the underscore follows the base name and the number goes after the extension.
        Assert.Equal(sPasta + "a_.xml.00000", oArquivos.Pesquisa_Nome_Valido(sXml, false));
        oArquivos.Renomeia_Arquivos(sXml);
        Cria("a.xml", "2", DateTime.Now);
        // The second rename finds a_00000.xml taken and uses a_00001.xml.
        oArquivos.Renomeia_Arquivos(sXml);
        Assert.False(File.Exists(sXml));
        Assert.Equal("1", File.ReadAllText(sPasta + "a_00000.xml"));
        Assert.Equal("2", File.ReadAllText(sPasta + "a_00001.xml"));

        Cria("__nota.txt__", "interrompido", DateTime.Now);
        Cria("nota.txt", "existente", DateTime.Now);
        // A file wrapped in double underscores is restored to its plain name, and because nota.txt
        // exists it lands on nota_00000.txt. The folder is passed without a trailing separator.
        oArquivos.RenomeiaArquivosInterrompidos(sPasta.TrimEnd(Path.DirectorySeparatorChar), "*.txt");
        Assert.Equal("interrompido", File.ReadAllText(sPasta + "nota_00000.txt"));
        Assert.False(File.Exists(sPasta + "__nota.txt__"));

        // An empty rule keeps the path, a rule starting with a dot is appended, and "old_*" puts
        // the file name in place of the asterisk in the same folder.
        Assert.Equal("/d/a.txt", oArquivos.Processa_Renomeacao("/d/a.txt", ""));
        Assert.Equal("/d/a.txt.bak", oArquivos.Processa_Renomeacao("/d/a.txt", ".bak"));
        Assert.Equal(Path.Combine(sPasta, "old_a.txt"), oArquivos.Processa_Renomeacao(sPasta + "a.txt", "old_*"));

        // The destination folder NOVA did not exist, so `RenameFile` creates it.
        oArquivos.RenameFile(sPasta + "nota.txt", sPasta + "NOVA" + Path.DirectorySeparatorChar + "nota.txt");
        Assert.Equal("existente", File.ReadAllText(sPasta + "NOVA" + Path.DirectorySeparatorChar + "nota.txt"));
        // The ref overload reports a missing source through the message.
        oArquivos.RenameFile(sPasta + "nao_existe.txt", sPasta + "x.txt", ref sMensagem);
        Assert.NotEqual("", sMensagem);

        oArquivos.CopyFile(sPasta + "a_00000.xml", sPasta + "COPIA" + Path.DirectorySeparatorChar + "a.xml");
        Assert.Equal("1", File.ReadAllText(sPasta + "COPIA" + Path.DirectorySeparatorChar + "a.xml"));
        // Copying onto an existing file without the last flag reports an error. Passing true
        // overwrites it.
        oArquivos.CopyFile(sPasta + "a_00001.xml", sPasta + "COPIA" + Path.DirectorySeparatorChar + "a.xml", ref sMensagem);
        Assert.NotEqual("", sMensagem);
        oArquivos.CopyFile(sPasta + "a_00001.xml", sPasta + "COPIA" + Path.DirectorySeparatorChar + "a.xml", ref sMensagem, true);
        Assert.Equal("2", File.ReadAllText(sPasta + "COPIA" + Path.DirectorySeparatorChar + "a.xml"));
    }

    [Fact]
    public void Grava_E_Le_Texto_E_Binario()
    {
        string sTexto = sPasta + "texto.txt";
        oArquivos.Grava_Arquivo_Texto(sTexto, "ação");
        // The second write lands on a new line after the first, giving "ação" + NewLine + "fim".
        oArquivos.Grava_Arquivo_Texto(sTexto, "fim", false);
        Assert.Equal("ação" + Environment.NewLine + "fim", oArquivos.Arquivo_Texto_String(sTexto));
        // Byte 1 is 0xE7, the single-byte form of "ç" (UTF-8 would give 0xC3 there), and byte 0 is
        // "a", so no BOM is written.
        Assert.Equal(0xE7, File.ReadAllBytes(sTexto)[1]);
        // A missing file reads as an empty string.
        Assert.Equal("", oArquivos.Arquivo_Texto_String(sPasta + "nao_existe.txt"));

        string sBinario = sPasta + "dados.bin";
        oArquivos.Grava_Arquivo_Binario(sBinario, new byte[] { 0, 1, 255 });
        Assert.Equal(new byte[] { 0, 1, 255 }, oArquivos.Arquivo_Binario(sBinario));
        // The file is replaced completely: the one-byte write leaves no trailing bytes from the
        // earlier three.
        oArquivos.Grava_Arquivo_Binario(sBinario, new byte[] { 9 });
        Assert.Equal(new byte[] { 9 }, oArquivos.Arquivo_Binario(sBinario));
        // A missing binary file gives null.
        Assert.Null(oArquivos.Arquivo_Binario(sPasta + "nao_existe.bin"));

        Assert.Equal(1, oFuncoes.Tamanho_Bytes_Arquivo(sBinario, ref sMensagem));
        // A missing file gives -1 and a message.
        Assert.Equal(-1, oFuncoes.Tamanho_Bytes_Arquivo(sPasta + "nao_existe.bin", ref sMensagem));
        Assert.NotEqual("", sMensagem);
        File.SetLastWriteTime(sBinario, new DateTime(2024, 5, 24, 13, 30, 15));
        // Kind 1 returns the last-write time as dd/MM/yyyy HH:mm:ss. An unknown kind such as 9
        // gives an empty string.
        Assert.Equal("24/05/2024 13:30:15", oFuncoes.Data_Arquivo(1, sBinario));
        Assert.Equal("", oFuncoes.Data_Arquivo(9, sBinario));

        // Only lines with at least three space-separated tokens yield an ID, the third token: "a b
        // ID1 c" gives ID1, and "curta" is skipped.
        Cria("REPROC_1.txt", "a b ID1 c\ncurta\nx y ID2", DateTime.Now);
        string sSelecionado = "";
        // The file whose name starts with the prefix is picked, and its full path comes back
        // through `sSelecionado`.
        Assert.Equal(new[] { "ID1", "ID2" }, oArquivos.RelacaoID_Reprocessar(ref sSelecionado, ref sMensagem, sPasta.TrimEnd(Path.DirectorySeparatorChar), "REPROC"));
        Assert.Equal(sPasta + "REPROC_1.txt", sSelecionado);
        Assert.Empty(oArquivos.RelacaoID_Reprocessar(ref sSelecionado, ref sMensagem, sPasta + "nao_existe", "REPROC"));
    }

    [Fact]
    public void Diretorios_Padrao()
    {
        string sDiretorio = "";
        // With these arguments the path is base + "OK" + today's yyyyMMdd + separator, and it is
        // created on disk.
        oFuncoes.Criacao_Diretorios_Padrao(ref sDiretorio, sPasta + "LOG" + Path.DirectorySeparatorChar, "Log", true, "OK", true);
        // Separators are normalised to "/" so the expected string holds on any platform.
        Assert.Equal(sPasta + "LOG/OK/" + DateTime.Today.ToString("yyyyMMdd") + "/", sDiretorio.Replace(Path.DirectorySeparatorChar, '/'));
        Assert.True(Directory.Exists(sDiretorio));
        // A blank base path throws a plain `Exception`. `Assert.Throws` demands that exact type.
        Assert.Throws<Exception>(() => oFuncoes.Criacao_Diretorios_Padrao(ref sDiretorio, " ", "Log", false, "", false));

        string sAplicacao = Path.GetDirectoryName(typeof(Funcoes).Assembly.Location);
        // The application folder is the folder of the library assembly with a trailing separator.
        // `Diretorio_Padrao` is its parent.
        Assert.Equal(sAplicacao + Path.DirectorySeparatorChar, oFuncoes.Diretorio_Aplicacao());
        Assert.Equal(Path.GetDirectoryName(sAplicacao) + Path.DirectorySeparatorChar, oFuncoes.Diretorio_Padrao());
        Assert.Equal("1.0.0.0", Funcoes.Versao_Aplicativo(typeof(Funcoes).Assembly.Location));
        // A missing file gives an empty version string.
        Assert.Equal("", Funcoes.Versao_Aplicativo(sPasta + "nao_existe.dll"));

        string sTemp = Environment.GetEnvironmentVariable("TEMP");
        Environment.SetEnvironmentVariable("TEMP", sPasta + "TMP");
        // `Diretorio_Temp` follows the TEMP variable and adds a separator. The old value is put
        // back for later tests in the same process.
        Assert.Equal(sPasta + "TMP" + Path.DirectorySeparatorChar, oArquivos.Diretorio_Temp());
        Environment.SetEnvironmentVariable("TEMP", sTemp);
    }

    [Fact]
    public void Grava_Log_Diario()
    {
        GravaLog oLog = new GravaLog();
        string sLogs = sPasta + "LOGS" + Path.DirectorySeparatorChar;
        // "#GGG#" and "#SSS#" become 001 and "#TTT#" becomes the thread name passed in, giving
        // "001 001 T1 primeira".
        oLog.GravarLog("SERVICO", "#GGG# #SSS# #TTT# primeira", "T1", sLogs);
        // Sem thread informada, vale o nome da thread atual, ou XXXX quando ela não tem nome
        Thread oThread = new Thread(() => oLog.GravarLog("SERVICO", "#SSS# #TTT#\r\nsegunda", "", sLogs));
        // Join makes sure the worker's line is written before the file is read back.
        oThread.Start();
        oThread.Join();
        // In this overload "#SSS#" becomes 000 and "#TTT#" becomes empty, even though T1 is
        // passed.
        oLog.GravarLog("SERVICO", "#SSS#[#TTT#] monitor", true, "T1", sLogs);
        // In this overload the placeholders are written literally.
        oLog.GravarLog("SERVICO", "#SSS# config", false, true, "T1", sLogs);

        // The daily file is NAME_yyyyMMdd.log in the given folder. The CRLF inside the second
        // message was removed, so each call is exactly one line.
        string[] aLinhas = File.ReadAllLines(sLogs + "SERVICO_" + DateTime.Now.ToString("yyyyMMdd") + ".log", Encoding.GetEncoding("Windows-1252"));
        Assert.Equal(new[] { "001 001 T1 primeira", "001 XXXXsegunda", "000[] monitor", "#SSS# config" }, aLinhas);
    }

    [Fact]
    public void Arquivo_Sonda_E_Configuracoes_No_Log()
    {
        string sSonda = Path.Combine(Path.GetDirectoryName(typeof(GravaLog).Assembly.Location), "MONITOR_STATUS.TXT");
        // Removing the file first makes sure the check sees a freshly written one.
        File.Delete(sSonda);
        new GravaLog().Atualiza_Arquivo_Sonda();
        // The file holds the current time as dd/MM/yyyy HH:mm:ss. Only the date is compared, so
        // the seconds elapsed do not matter.
        Assert.Equal(DateTime.Today, DateTime.ParseExact(File.ReadAllText(sSonda).Trim(), "dd/MM/yyyy HH:mm:ss", null).Date);
        File.Delete(sSonda);

        string sConfig = Cria("servico.ini", "[GERAL]\r\nPORTA=#SSS#", DateTime.Now);
        // The configuration text is copied into the daily CONFIG log, placeholders untouched,
        // followed by an empty line.
        Funcoes.Conteudo_Arquivo_Configuracoes("CONFIG", sConfig, sPasta);
        // CRs are stripped so the check holds whatever line endings the writer used.
        Assert.Equal("[GERAL]\nPORTA=#SSS#\n\n", File.ReadAllText(sPasta + "CONFIG_" + DateTime.Now.ToString("yyyyMMdd") + ".log").Replace("\r", ""));
    }
}
