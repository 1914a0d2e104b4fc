/*
 * Exercises the GalleTra helpers through xUnit facts: Cpf_Cnpj document checks, Pack and UnPack
 * hex packing, Funcoes conversions for text, numbers and dates, Funcoes_Formulario.Analise_SQL,
 * web error parsing, list handling and machine queries. Each fact builds its own inputs and checks
 * results with Assert. Inputs are written in Brazilian form, with day-first dates and comma
 * decimals, while SQL-bound outputs use a dot decimal and ISO-like dates. The state shared across
 * calls is the oFuncoes instance, the static Dados_Recebidos.NumberOfInstances counter and the
 * process-wide single-instance check. GerarLog only filters messages after ErrosNaoGerarLog has
 * been called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using GalleTra;
using Xunit;

[CulturaPtBR]
public class TextoTests
{
    /// <summary>
    /// xUnit creates a new TextoTests for each fact, so every test starts with a fresh Funcoes
    /// instance.
    /// </summary>
    private Funcoes oFuncoes = new Funcoes();

    [Fact]
    public void Cpf_Cnpj_Valida_E_Formata()
    {
        Cpf_Cnpj oCpf_Cnpj = new Cpf_Cnpj();

        // The check digits follow the mod-11 rule with weights 10 down to 2 over 529982247. The
        // sum is 295 and 295 mod 11 is 9, so the first digit is 11-9=2. Adding that digit with
        // weights 11 down to 2 gives 347, which is 6 mod 11, so the second digit is 5.
        Assert.True(oCpf_Cnpj.CpfValidate("529.982.247-25"));
        Assert.False(oCpf_Cnpj.CpfValidate("529.982.247-26"));
        // For the CNPJ, weights 5,4,3,2,9,8,7,6,5,4,3,2 over 112223330001 sum to 102, which is 3
        // mod 11, giving 8. A second pass over 1122233300018 sums to 120, which is 10 mod 11,
        // giving 1.
        Assert.True(oCpf_Cnpj.CnpjValidate("11.222.333/0001-81"));
        Assert.False(oCpf_Cnpj.CnpjValidate("11.222.333/0001-80"));
        // The combined check picks CPF or CNPJ from the digit count, 11 or 14, and accepts only
        // bare digits here.
        Assert.True(oCpf_Cnpj.CpfCnpjValidate("52998224725"));
        Assert.True(oCpf_Cnpj.CpfCnpjValidate("11222333000181"));
        Assert.False(oCpf_Cnpj.CpfCnpjValidate("11222333000180"));
        Assert.Equal("529.982.247-25", oCpf_Cnpj.FormataCPF("52998224725"));
        Assert.Equal("11.222.333/0001-81", oCpf_Cnpj.FormataCNPJ("11222333000181"));
        Assert.Equal("529.982.247-25", oCpf_Cnpj.Formata_CNPJCPF("52998224725"));
        Assert.Equal("11.222.333/0001-81", oCpf_Cnpj.Formata_CNPJCPF("11222333000181"));
        // An input whose length matches neither document is returned unchanged instead of being
        // formatted.
        Assert.Equal("12345", oCpf_Cnpj.Formata_CNPJCPF("12345"));
    }

    [Fact]
    public void Cpf_Cnpj_Regras_Dos_Digitos()
    {
        Cpf_Cnpj oCpf_Cnpj = new Cpf_Cnpj();

        // Primeiro dígito certo, segundo errado
        Assert.False(oCpf_Cnpj.CpfValidate("52998224724"));
        Assert.False(oCpf_Cnpj.CnpjValidate("11222333000182"));
        // Zeros à esquerda são completados antes do cálculo
        Assert.Equal("000.000.191-00", oCpf_Cnpj.FormataCPF("19100"));
        // Padded to 00000019100, only 1,9,1 carry weight: 1*4+9*3+1*2=33, and 33 mod 11 is 0. A
        // remainder below 2 yields digit 0, and the second pass gives 44 mod 11 = 0, hence "00".
        Assert.True(oCpf_Cnpj.CpfValidate("19100"));
        // Vazio não vira um documento de zeros, e dígitos a mais não são ignorados
        Assert.False(oCpf_Cnpj.CpfCnpjValidate(" "));
        Assert.Equal("", oCpf_Cnpj.Formata_CNPJCPF(""));
        Assert.False(oCpf_Cnpj.CnpjValidate("112223330001819"));
        Assert.Equal("112223330001819", oCpf_Cnpj.Formata_CNPJCPF("112223330001819"));
    }

    [Fact]
    public void Hexadecimal_Ida_E_Volta()
    {
        Assert.Equal(new byte[] { 0x0A, 0xFF }, Pack.pack("0aFF"));
        // An odd-length hex string is completed with a trailing zero nibble, so "ABC" packs as AB
        // C0.
        Assert.Equal(new byte[] { 0xAB, 0xC0 }, Pack.pack("ABC"));
        Assert.Equal("0AFF", UnPack.unpack(new byte[] { 0x0A, 0xFF }));
        // The string overload unpacks the character codes, so 'A' becomes 41 and 'B' becomes 42.
        Assert.Equal("4142", UnPack.unpack("AB"));
        byte[] bBuffer = { 0x01, 0x7F };
        // The ref overload replaces the buffer with the ASCII text of its hex form, which doubles
        // its length from 2 to 4 bytes.
        UnPack.unpack(ref bBuffer, 2);
        Assert.Equal("017F", Encoding.ASCII.GetString(bBuffer));

        // ByteToHex emits lowercase digits, whereas UnPack.unpack emits uppercase, so the two are
        // not interchangeable in comparisons.
        Assert.Equal("0aff", oFuncoes.ByteToHex(new byte[] { 0x0A, 0xFF }));
        Assert.Equal(new byte[] { 0x0A, 0xFF }, oFuncoes.HexToByte("0aff"));
        Assert.Equal("ff", oFuncoes.IntToHex(255));
        Assert.Equal(255, oFuncoes.hexToInt("FF"));
        // Text that is not valid hex yields 0 instead of an exception.
        Assert.Equal(0, oFuncoes.hexToInt("XYZ"));
        Assert.Equal(65, oFuncoes.toASCII('A'));
    }

    [Fact]
    public void Texto_SQL()
    {
        Assert.Equal("'O''Neil'", oFuncoes.QuotedStr("O'Neil"));
        // Non-string values are quoted through their text form.
        Assert.Equal("'12'", oFuncoes.QuotedStr((object)12));
        // Converte_NULL treats an empty string, 0, int.MinValue and 0.0 as absent values and
        // returns the bare word NULL. Other numbers are written unquoted with a dot decimal.
        Assert.Equal("NULL", oFuncoes.Converte_NULL(""));
        Assert.Equal("'a'", oFuncoes.Converte_NULL("a"));
        Assert.Equal("NULL", oFuncoes.Converte_NULL(0));
        Assert.Equal("NULL", oFuncoes.Converte_NULL(int.MinValue));
        Assert.Equal("5", oFuncoes.Converte_NULL(5));
        Assert.Equal("NULL", oFuncoes.Converte_NULL(0.0));
        Assert.Equal("1234.5", oFuncoes.Converte_NULL(1234.5));
        Assert.Equal("'S'", oFuncoes.Converte_Boolean(true));
        // The second argument turns off the quoting that the default call adds around S.
        Assert.Equal("N", oFuncoes.Converte_Boolean(false, false));
        Assert.Equal("1", oFuncoes.BooleanToBit(true));
        Assert.Equal("1", oFuncoes.StringToBit("s"));
        Assert.Equal("0", oFuncoes.StringToBit("N"));
        // double.MinValue acts as an "unset" marker and is written as 0.
        Assert.Equal("0", oFuncoes.FormataDouble(double.MinValue));
        // The pt-BR text "1.234,56" is parsed with a dot thousands separator and a comma decimal,
        // then written back with a dot decimal for SQL.
        Assert.Equal("1234.56", oFuncoes.FormataDouble("1.234,56"));
        Assert.Equal("1234.56", oFuncoes.FormataDecimal(1234.56m));
        // The input is read day-first, so 1/2/2024 is 1 February. Any time part is dropped and the
        // date is written as yyyyMMdd.
        Assert.Equal("20240201", oFuncoes.FormataDataBD("1/2/2024 10:00", "SQLServer"));
        Assert.Equal("'20240201'", oFuncoes.FormataDataBD_Aspas("01/02/2024", "SQLServer"));
        Assert.Equal("NULL", oFuncoes.FormataDataBD_Aspas("", "SQLServer"));
        // Unparseable text, like empty text, becomes NULL, so callers can put the result straight
        // into SQL.
        Assert.Equal("NULL", oFuncoes.FormataDataBD("xx", "SQLServer"));
        // Single-digit hour or minute fields in the input are accepted and zero-padded in the
        // output.
        Assert.Equal("2024-02-01 13:05:09", oFuncoes.FormataDataHoraBD("1/2/2024 13:5:09", "SQLServer"));
        Assert.Equal("'2024-02-01 13:05:09'", oFuncoes.FormataDataHoraBD_Aspas(new DateTime(2024, 2, 1, 13, 5, 9), "SQLServer"));
        // DateTime.MinValue stands for "no date" and becomes NULL.
        Assert.Equal("NULL", oFuncoes.FormataDataHoraBD_Aspas(DateTime.MinValue, "SQLServer"));
        // Each quote, double quote, backtick and NUL character is replaced by one space instead of
        // being removed, so the string length is kept.
        Assert.Equal("a b c d ", oFuncoes.StringSemCaracteresEspeciaisSQL("a'b\"c`d\0"));
    }

    [Fact]
    public void Analise_SQL_Insert_Update_E_Recusa()
    {
        // Analise_SQL fills the arrays and the table name through ref parameters. They are reset
        // between calls so that a result left by the previous call cannot satisfy the next
        // assertions.
        string[] aCampos = null, aValores = null;
        string sTabela = "", sMensagem = "";

        Assert.True(Funcoes_Formulario.Analise_SQL("INSERT INTO CLIENTE (ID, NOME) VALUES (1,'Ana');", ref aCampos, ref aValores, ref sTabela, ref sMensagem));
        Assert.Equal("CLIENTE", sTabela);
        // Field names are split on commas without trimming, so the space before NOME is kept,
        // while the values come back trimmed.
        Assert.Equal(new[] { "ID", " NOME" }, aCampos);
        Assert.Equal(new[] { "1", "'Ana'" }, aValores);

        aCampos = null;
        aValores = null;
        Assert.True(Funcoes_Formulario.Analise_SQL("UPDATE CLIENTE SET NOME='Ana', IDADE=30 WHERE ID=1", ref aCampos, ref aValores, ref sTabela, ref sMensagem));
        Assert.Equal("CLIENTE", sTabela);
        // The WHERE clause is parsed as more pairs: WHERE itself appears as a field with an empty
        // value, followed by ID=1.
        Assert.Equal(new[] { "NOME", "IDADE", "WHERE", "ID" }, aCampos);
        Assert.Equal(new[] { "'Ana'", "30", "", "1" }, aValores);

        // A vírgula dentro dos parênteses de uma função não separa campos
        aCampos = null;
        aValores = null;
        // The splitter tracks parenthesis depth. The commas inside EXPAND(...) stay in one value,
        // and the comma after the closing parenthesis ends it.
        Assert.True(Funcoes_Formulario.Analise_SQL("UPDATE NOTA SET NATUREZA=EXPAND(NATUREZA,'1','SAF'),TAMANHO=2 WHERE ID=1", ref aCampos, ref aValores, ref sTabela, ref sMensagem));
        Assert.Equal(new[] { "NATUREZA", "TAMANHO", "WHERE", "ID" }, aCampos);
        Assert.Equal(new[] { "EXPAND(NATUREZA,'1','SAF')", "2", "", "1" }, aValores);

        Assert.False(Funcoes_Formulario.Analise_SQL("SELECT * FROM CLIENTE", ref aCampos, ref aValores, ref sTabela, ref sMensagem));
        Assert.Equal("SQL não é um Insert ou Update válido", sMensagem);

        Assert.False(Funcoes_Formulario.Analise_SQL("  ", ref aCampos, ref aValores, ref sTabela, ref sMensagem));
        Assert.Equal("Sem instrução SQL", sMensagem);

        // One field against two values is rejected before any output is used.
        Assert.False(Funcoes_Formulario.Analise_SQL("INSERT INTO T (A) VALUES (1,2)", ref aCampos, ref aValores, ref sTabela, ref sMensagem));
        Assert.Equal("Campos e valores não tem o mesmo tamanho", sMensagem);
    }

    [Fact]
    public void Conversao_De_Texto_Em_Numero_E_Data()
    {
        Assert.Equal(123, oFuncoes.StrToInt("123"));
        // Any non-digit character makes StrToInt return 0.
        Assert.Equal(0, oFuncoes.StrToInt("12a"));
        // The Def variants return the given default for a negative number or for a value too large
        // for int, as well as for text that is not a number.
        Assert.Equal(7, oFuncoes.StrToIntDef("-1", 7));
        Assert.Equal(7, oFuncoes.StrToIntDef("99999999999", 7));
        Assert.Equal(1234.5, oFuncoes.StrToDouble("1.234,5"));
        Assert.Equal(3, oFuncoes.StrToDoubleDef("abc", 3));
        Assert.Equal(1234.5m, oFuncoes.StrToDecimal((object)"1.234,5"));
        Assert.Equal(2m, oFuncoes.StrToDecimalDef(null, 2));
        Assert.Equal(new DateTime(2024, 2, 1), oFuncoes.StrToDate("1/2/2024"));
        Assert.Equal(new DateTime(2024, 2, 1, 3, 4, 5), oFuncoes.StrToDateTime("1/2/2024 3:4:05"));
        Assert.Equal(new DateTime(2024, 2, 1), oFuncoes.StrToDateTime("1/2/2024"));
        // 31 February does not exist, so the result is DateTime.MinValue instead of an exception.
        Assert.Equal(DateTime.MinValue, oFuncoes.StrToDateTime("31/02/2024"));
        Assert.Equal(DateTime.MinValue, oFuncoes.StrToDate(null));
        Assert.Equal(new DateTime(2024, 2, 29), oFuncoes.Ultimo_dia_Mes(new DateTime(2024, 2, 10)));
    }

    [Fact]
    public void ConverteDataHora_Todos_Os_Formatos()
    {
        // Each entry maps a format code to an input and the expected day-first result. Date-only
        // formats give midnight, MMYYYY fixes the day at 1, and the time-only formats fall on 1
        // January 2000.
        var oCasos = new Dictionary<string, string[]>
        {
            { "MMYYYY", new[] { "052024", "01/05/2024 00:00:00" } },
            { "DDMMYYYY", new[] { "24052024", "24/05/2024 00:00:00" } },
            { "DDMMYY", new[] { "10524", "01/05/2024 00:00:00" } },
            { "DDMMYYHHMM", new[] { "2405241330", "24/05/2024 13:30:00" } },
            { "DD/MM/YY", new[] { "24/05/24", "24/05/2024 00:00:00" } },
            { "YYYYMMDD", new[] { "20240524", "24/05/2024 00:00:00" } },
            { "YYYYMMDDHHMM", new[] { "202405241330", "24/05/2024 13:30:00" } },
            { "YYYYMMDDHHMMSS", new[] { "20240524133015", "24/05/2024 13:30:15" } },
            { "YYMMDD", new[] { "240524", "24/05/2024 00:00:00" } },
            { "yymmddhhmm", new[] { "2405241330", "24/05/2024 13:30:00" } },
            { "DDMMYYYYHHMMSS", new[] { "24052024133015", "24/05/2024 13:30:15" } },
            { "DDMMYYHHMMSS", new[] { "240524133015", "24/05/2024 13:30:15" } },
            { "DDMMYYYYHHMM", new[] { "240520241330", "24/05/2024 13:30:00" } },
            { "HHMM", new[] { "1330", "01/01/2000 13:30:00" } },
            { "HHMMSS", new[] { "133015", "01/01/2000 13:30:15" } },
        };

        foreach (var oCaso in oCasos)
        {
            // dtDataHora starts at Now, so a match proves that the method overwrote it rather than
            // leaving it untouched.
            DateTime dtDataHora = DateTime.Now;
            Assert.True(oFuncoes.ConverteDataHora(oCaso.Value[0], oCaso.Key, ref dtDataHora), oCaso.Key);
            Assert.Equal(oCaso.Value[1], dtDataHora.ToString("dd/MM/yyyy HH:mm:ss"));
        }

        DateTime dtErro = DateTime.Now;
        // For 321324 read as DDMMYY, day 32 and month 13 are invalid, so the call returns false
        // and sets the out date to MinValue.
        Assert.False(oFuncoes.ConverteDataHora("321324", "DDMMYY", ref dtErro));
        Assert.Equal(DateTime.MinValue, dtErro);
    }

    [Fact]
    public void Formatos_De_Data_E_Tempo()
    {
        Assert.Equal("24/05/2024 13:30:15", oFuncoes.Formata_Data_Hora("20240524133015", "YYYYMMDDHHMMSS"));
        // Formata_Data_Hora accepts separators in the input pattern and always outputs dd/MM/yyyy,
        // with HH:mm:ss when time fields are present.
        Assert.Equal("24/05/2024", oFuncoes.Formata_Data_Hora("2024-05-24", "YYYY-MM-DD"));
        Assert.Equal("24/05/2024", oFuncoes.Formata_Data_Hora("24052024", "DDMMYYYY"));
        Assert.Equal("13:30:15", oFuncoes.Formata_Data_Hora("133015", "HHMMSS"));
        // Input shorter than the pattern gives an empty string.
        Assert.Equal("", oFuncoes.Formata_Data_Hora("2024", "YYYYMMDD"));
        // The date is parsed with the day-first input and rebuilt as the yyyyMMdd number 20240524.
        Assert.Equal(20240524, oFuncoes.Formata_Data_Numerico("24052024", "YYYYMMDD"));
        // The uppercase codes map to .NET patterns: DD becomes dd and YYYY becomes yyyy. MM stays
        // month after the date part but becomes mm after HH.
        Assert.Equal("ddMMyyyyHHmmss", oFuncoes.TipoFormatado("DDMMYYYYHHMMSS"));
        Assert.Equal("HHmm", oFuncoes.TipoFormatado("HHMM"));

        DateTime dtInicio = new DateTime(2024, 1, 1, 8, 0, 0);
        // 3723 seconds is 1 hour (3600), 2 minutes (120) and 3 seconds, each written as two
        // digits.
        Assert.Equal("01 hora 02 minutos 03 segundos", oFuncoes.Tempo_Processamento(dtInicio, dtInicio.AddSeconds(3723)));
        // Less than a second of elapsed time gives an empty string.
        Assert.Equal("", oFuncoes.Tempo_Processamento(dtInicio, dtInicio.AddMilliseconds(500)));
        Assert.True(oFuncoes.Tempo_Segundos(DateTime.Now.AddSeconds(-5)) >= 5);
        Assert.True(oFuncoes.Tempo_Minutos(DateTime.Now.AddMinutes(-3)) >= 3);
        Assert.True(oFuncoes.Tempo_Milisegundos(DateTime.Now.AddSeconds(-1)) >= 1000);
        // The text is whole seconds, a dot and three millisecond digits, for example 12.034 here.
        Assert.Matches(@"^\d+\.\d{3}$", oFuncoes.Tempo_Milliseconds(DateTime.Now.AddSeconds(-12)));
    }

    [Fact]
    public void Horario_De_Processamento()
    {
        bool bUsa_Horario = false;
        int iInicial = 0, iFinal = 0;

        // "HH:mm" text becomes an HHMM integer, so 08:30 becomes 830.
        oFuncoes.Monta_Horario_Processamento(true, "08:30", "18:00", ref bUsa_Horario, ref iInicial, ref iFinal);
        Assert.True(bUsa_Horario);
        Assert.Equal(830, iInicial);
        Assert.Equal(1800, iFinal);

        // Hour 25 is invalid, and the schedule is switched off instead of being clamped.
        oFuncoes.Monta_Horario_Processamento(true, "25:00", "18:00", ref bUsa_Horario, ref iInicial, ref iFinal);
        Assert.False(bUsa_Horario);

        // With the schedule off, the window bounds are ignored and processing is always allowed.
        Assert.True(oFuncoes.Testa_Horario_Processamento(false, 2400, 2401));
        // Janela no mesmo dia que ainda não começou
        Assert.False(oFuncoes.Testa_Horario_Processamento(true, 2400, 2401));
        // Janela que vira a meia-noite e cobre o dia todo, e a que não cobre nada
        Assert.True(oFuncoes.Testa_Horario_Processamento(true, 2400, 2399));
        // An end of -1 lies below every HHMM value from 0 to 2359, so no time qualifies.
        Assert.False(oFuncoes.Testa_Horario_Processamento(true, 2400, -1));
    }

    [Fact]
    public void Numeros_E_Campos_Posicionais()
    {
        Assert.Equal(1.23, oFuncoes.Double_Round(1.234, 2));
        // The double 2.675 is stored just below the midpoint, so this rounding is only expected to
        // give 2.68 if it works on the decimal value. Plain binary rounding gives 2.67.
        Assert.Equal(2.68, oFuncoes.Double_Round(2.675, 2));
        Assert.Equal(1.23, oFuncoes.Double_Truncate(1.239, 2));

        Assert.Equal("ABC", oFuncoes.Busca_Valor("ABCDEF", 3));
        // The non-ref overload returns whatever is left when the text is shorter than the
        // requested length.
        Assert.Equal("AB", oFuncoes.Busca_Valor("AB", 3));
        int iPosicao = 2;
        // Starting at index 2, three characters are read and the position advances by 3, to 5.
        Assert.Equal("CDE", oFuncoes.Busca_Valor(ref iPosicao, "ABCDEF", 3));
        Assert.Equal(5, iPosicao);
        // Only one character remains at index 5, so the call returns three spaces and leaves the
        // position at 5.
        Assert.Equal("   ", oFuncoes.Busca_Valor(ref iPosicao, "ABCDEF", 3));
        Assert.Equal(5, iPosicao);
        iPosicao = 0;
        // Seven digits with two decimals become 00012,34: the comma goes before the last two
        // digits.
        Assert.Equal("00012,34", oFuncoes.Busca_Double(ref iPosicao, "0001234", 7, 2));
        // The second call starts where the first left off, past the end of the text, and yields
        // zeros padded to the requested length.
        Assert.Equal("000", oFuncoes.Busca_Double(ref iPosicao, "0001234", 3, 2));
        iPosicao = 0;
        Assert.Equal("0012,345", oFuncoes.Busca_Double(ref iPosicao, "0012345", 7, 3));

        // Both 0 and 65535 fall back to the value just above iMINIMO_THREAD, while 5000 maps to
        // 5001.
        Assert.Equal(Funcoes.iMINIMO_THREAD + 1, oFuncoes.Seleciona_Numero_Thread(0));
        Assert.Equal(5001, oFuncoes.Seleciona_Numero_Thread(5000));
        Assert.Equal(Funcoes.iMINIMO_THREAD + 1, oFuncoes.Seleciona_Numero_Thread(65535));
    }

    [Fact]
    public void Outros_Auxiliares_De_Texto()
    {
        Assert.True(oFuncoes.Valida_Email("ana.silva@empresa.com.br"));
        // A domain without a dot is rejected, and null is rejected without an exception.
        Assert.False(oFuncoes.Valida_Email("ana@empresa"));
        Assert.False(oFuncoes.Valida_Email(null));
        Assert.Equal("0123", oFuncoes.Somente_Numeros("a0-1.2/3"));
        // The diacritics are removed, leaving the base letters and the case unchanged.
        Assert.Equal("acao e Sao", oFuncoes.RemoveAccents("ação e São"));
        Assert.Equal("AB", oFuncoes.strLeft("ABC", 2));
        Assert.Equal("BC", oFuncoes.strRight("ABC", 2));
        // strRight returns the whole string when asked for more characters than exist, whereas
        // Right returns an empty string.
        Assert.Equal("ABC", oFuncoes.strRight("ABC", 5));
        Assert.Equal("BC", oFuncoes.Right("ABC", 2));
        Assert.Equal("ABC", oFuncoes.Right("ABC", 3));
        Assert.Equal("", oFuncoes.Right("ABC", 4));
        Assert.Equal("120", oFuncoes.strTrimChL("00120", '0'));
        Assert.True(oFuncoes.caracter_no_array("1,2,3", '2'));
        // The result is the position of the item in the comma-separated list, not the character
        // index, which would be 2.
        Assert.Equal(1, oFuncoes.caracter_no_array_Posicao("1,2,3", '2'));
        // The comparison ignores case, and a null search value gives -1.
        Assert.Equal(1, oFuncoes.IndexOf(new List<string> { "a", "B" }, "b"));
        Assert.Equal(-1, oFuncoes.IndexOf(new List<string> { "a" }, null));
        Assert.Equal("abcd", new string(oFuncoes.Concatena_Char("ab".ToCharArray(), "cd".ToCharArray())));

        List<string> oLista = new List<string> { "x" };
        // Items are appended after the existing "x". The blank item and the empty entry after the
        // trailing semicolon are skipped.
        oFuncoes.Converte_StringToArray(ref oLista, "a; ;b;");
        Assert.Equal(new[] { "x", "a", "b" }, oLista);
        // The items are joined with semicolons and no trailing separator.
        Assert.Equal("x;a;b", oFuncoes.Converte_ArrayToString(oLista));

        int iNumero = oFuncoes.RandomNumber(1, 3);
        Assert.InRange(iNumero, 1, 3);
        Assert.Matches("^[0-9]{6}$", oFuncoes.RandomString(6, Funcoes.iNUMERICO));
        // The alphabetic set produces uppercase letters only.
        Assert.Matches("^[A-Z]{6}$", oFuncoes.RandomString(6, Funcoes.iALFABETICO));
    }

    /// <summary>
    /// A plain object with a reference-type member, used to check whether the clone copies nested
    /// objects.
    /// </summary>
    public class Pessoa
    {
        public string Nome { get; set; }
        public List<int> Notas { get; set; }
    }

    [Fact]
    public void CloneClass_Copia_Em_Profundidade()
    {
        Pessoa oPessoa = new Pessoa { Nome = "Ana", Notas = new List<int> { 7, 9 } };
        Pessoa oClone = oFuncoes.CloneClass(oPessoa);

        Assert.NotSame(oPessoa, oClone);
        // The list instance must differ as well, so the clone is a deep copy, not a copy of the
        // same references.
        Assert.NotSame(oPessoa.Notas, oClone.Notas);
        Assert.Equal("Ana", oClone.Nome);
        Assert.Equal(new[] { 7, 9 }, oClone.Notas);
    }

    /// <summary>
    /// A minimal WebResponse whose body is fixed text. Each GetResponseStream call returns a new
    /// stream, so the body can be read more than once.
    /// </summary>
    private class RespostaWeb : WebResponse
    {
        private string sCorpo;
        public RespostaWeb(string _sCorpo) { sCorpo = _sCorpo; }
        public override Stream GetResponseStream() { return new MemoryStream(Encoding.UTF8.GetBytes(sCorpo)); }
    }

    [Fact]
    public void TrataErro_Le_A_Mensagem_Do_Corpo()
    {
        WebException oErro = new WebException("falhou", null, WebExceptionStatus.ProtocolError,
            new RespostaWeb("{\"ErrorMessage\":\"Cliente inexistente\",\"IsDomainException\":true}"));
        // The error text is taken from the body before the exception message: ErrorMessage from
        // JSON, ExceptionMessage from JSON, or the Message element from XML.
        Assert.Equal("Cliente inexistente", oFuncoes.TrataErro(oErro));

        oErro = new WebException("falhou", null, WebExceptionStatus.ProtocolError,
            new RespostaWeb("{\"ExceptionMessage\":\"Erro interno\",\"ExceptionType\":\"X\"}"));
        Assert.Equal("Erro interno", oFuncoes.TrataErro(oErro));

        oErro = new WebException("falhou", null, WebExceptionStatus.ProtocolError,
            new RespostaWeb("<Fault><Message>Sem acesso</Message></Fault>"));
        Assert.Equal("Sem acesso", oFuncoes.TrataErro(oErro));

        oErro = new WebException("falhou", null, WebExceptionStatus.ProtocolError, new RespostaWeb("<HTML>erro</HTML>"));
        // The HTML body has none of those fields, so the exception's own message is returned.
        Assert.Equal("falhou", oFuncoes.TrataErro(oErro));

        // Without a response, the exception message is returned directly.
        Assert.Equal("sem resposta", oFuncoes.TrataErro(new WebException("sem resposta")));
    }

    [Fact]
    public void GerarLog_Ignora_Erros_Da_Lista()
    {
        // Before ErrosNaoGerarLog runs, no message is filtered.
        Assert.True(oFuncoes.GerarLog("The operation has timed out"));
        oFuncoes.ErrosNaoGerarLog();
        // After the list is loaded, a message that contains a listed text anywhere, even after a
        // prefix, is not logged.
        Assert.False(oFuncoes.GerarLog("Erro: The operation has timed out"));
        Assert.False(oFuncoes.GerarLog(""));
        Assert.True(oFuncoes.GerarLog("Erro de chave"));
    }

    [Fact]
    public void Lista_De_Dados_Recebidos()
    {
        List<Dados_Recebidos> oLista = new List<Dados_Recebidos>();
        Assert.Null(oFuncoes.BuscaDados_Recebidos(oLista));

        // The instance counter is static and other code may hold instances, so the test compares
        // it against a snapshot instead of zero.
        int iInstancias = Dados_Recebidos.NumberOfInstances;
        oFuncoes.AdicionaDados_Recebidos(oLista, "A");
        Dados_Recebidos oB = oFuncoes.AdicionaDados_Recebidos(oLista, "B");
        oFuncoes.AdicionaDados_Recebidos(oLista, "C");
        Assert.Equal(iInstancias + 3, Dados_Recebidos.NumberOfInstances);

        // Without a name, the first item in the list is returned. A name lookup ignores case.
        Assert.Equal("A", oFuncoes.BuscaDados_Recebidos(oLista).Nome);
        Assert.Same(oB, oFuncoes.BuscaDados_Recebidos(oLista, "b"));
        Assert.Null(oFuncoes.BuscaDados_Recebidos(oLista, "Z"));

        // Removal returns 0 when an item was found and -1 when it was absent, and it decrements
        // the counter.
        Assert.Equal(0, oFuncoes.ExcluiDados_Recebidos(oLista, "B"));
        Assert.Equal(-1, oFuncoes.ExcluiDados_Recebidos(oLista, "B"));
        Assert.Equal(iInstancias + 2, Dados_Recebidos.NumberOfInstances);

        // ListFree empties the list and releases every item, which brings the counter back to the
        // snapshot.
        oFuncoes.ListFree(oLista);
        Assert.Empty(oLista);
        Assert.Equal(iInstancias, Dados_Recebidos.NumberOfInstances);
    }

    [Fact]
    public void Maquina_E_Instancia_Unica()
    {
        // A new Guid in the name keeps earlier runs and other tests from already holding it.
        string sAplicacao = "Teste_" + Guid.NewGuid().ToString("N");
        Assert.True(Funcoes.IsSingleInstance(sAplicacao));
        // The first call claims the name for the process, so a second call with the same name
        // reports that another instance exists.
        Assert.False(Funcoes.IsSingleInstance(sAplicacao));

        Assert.Equal(Dns.GetHostName(), oFuncoes.Nome_Computador());
        string sIP = oFuncoes.IP_Maquina();
        // No usable address is reported as an empty string. Otherwise the result must be one of
        // the host's own addresses.
        Assert.True(sIP == "" || Array.Exists(Dns.GetHostAddresses(Dns.GetHostName()), o => o.ToString() == sIP), sIP);
        Assert.Equal("pt-BR", Funcoes.Culture_ptBR().Name);
        Assert.NotEqual("", oFuncoes.Dominio_Usuario());
    }
}
