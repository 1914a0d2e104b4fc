// Stand-in de SQL Server (não é o SQL Server), usado para rodar a biblioteca DB aqui.
// Uma conexão TDS 7.4 (MS-TDS): PRELOGIN sem criptografia, LOGIN7, lotes SQL, pedidos de
// transação e atenção. Cada lote roda de verdade no SQLite e volta como tokens TDS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class Sessao
    {
        private const byte PKT_LOTE = 0x01, PKT_RESPOSTA = 0x04, PKT_ATENCAO = 0x06, PKT_TRANSACAO = 0x0E, PKT_LOGIN7 = 0x10, PKT_PRELOGIN = 0x12;
        private const ushort DONE_MAIS = 0x01, DONE_ERRO = 0x02, DONE_CONTAGEM = 0x10, DONE_ATENCAO = 0x20;
        private const ushort CMD_SELECT = 0xC1, CMD_INSERT = 0xC3, CMD_DELETE = 0xC4, CMD_UPDATE = 0xC5;
        private enum Tipo { Inteiro, Real, Texto, Binario }

        // SQL_Latin1_General_CP1_CI_AS
        private static readonly byte[] aCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static long iUltimaTransacao = 0;

        private TcpClient oCliente;
        private NetworkStream oStream;
        private SqliteConnection oBanco;
        private int iTamanhoPacote = 4096;
        private byte iPacote = 0;
        private long iTransacao = 0;

        public Sessao(TcpClient _oCliente, string sBanco)
        {
            oCliente = _oCliente;
            oStream = oCliente.GetStream();
            oBanco = new SqliteConnection(sBanco);
        }

        public void Atende()
        {
            try
            {
                oBanco.Open();
                byte iTipo;
                byte[] aDados;
                while (Le_Requisicao(out iTipo, out aDados))
                {
                    switch (iTipo)
                    {
                        case PKT_PRELOGIN: Responde_PreLogin(); break;
                        case PKT_LOGIN7: Responde_Login(aDados); break;
                        case PKT_LOTE: Executa_Lote(aDados); break;
                        case PKT_TRANSACAO: Executa_Transacao(aDados); break;
                        // Answers at once with an attention DONE and cancels nothing, since each
                        // request has already finished before the next one is read. SQL Server
                        // stops the request that is running when attention arrives.
                        case PKT_ATENCAO: Envia(Done(DONE_ATENCAO, 0, 0)); break;
                    }
                }
            }
            catch (IOException)
            {
                // O cliente caiu
            }
            finally
            {
                oBanco.Dispose();
                oCliente.Close();
            }
        }

        /// <summary>
        /// Junta os pacotes de uma requisição até o de status EOM (0x01).
        /// </summary>
        private bool Le_Requisicao(out byte iTipo, out byte[] aDados)
        {
            MemoryStream oDados = new MemoryStream();
            byte[] aCabecalho = new byte[8];
            iTipo = 0;
            aDados = null;
            while (true)
            {
                if (!Le(aCabecalho, 8))
                    return false;
                iTipo = aCabecalho[0];
                int iTamanho = (aCabecalho[2] << 8) | aCabecalho[3];
                byte[] aParte = new byte[iTamanho - 8];
                if (!Le(aParte, aParte.Length))
                    return false;
                oDados.Write(aParte, 0, aParte.Length);
                if ((aCabecalho[1] & 0x01) != 0)
                    break;
            }
            aDados = oDados.ToArray();
            return true;
        }

        private bool Le(byte[] aBuffer, int iTamanho)
        {
            int iLido = 0;
            while (iLido < iTamanho)
            {
                int iQtd = oStream.Read(aBuffer, iLido, iTamanho - iLido);
                if (iQtd <= 0)
                    return false;
                iLido += iQtd;
            }
            return true;
        }

        /// <summary>
        /// Envia a resposta em pacotes do tamanho negociado.
        /// </summary>
        private void Envia(byte[] aResposta)
        {
            int iMaximo = iTamanhoPacote - 8;
            int iPosicao = 0;
            do
            {
                int iQtd = Math.Min(iMaximo, aResposta.Length - iPosicao);
                bool bUltimo = iPosicao + iQtd >= aResposta.Length;
                byte[] aPacote = new byte[iQtd + 8];
                aPacote[0] = PKT_RESPOSTA;
                aPacote[1] = (byte)(bUltimo ? 0x01 : 0x00);
                aPacote[2] = (byte)(aPacote.Length >> 8);
                aPacote[3] = (byte)aPacote.Length;
                aPacote[5] = 0x34;
                aPacote[6] = ++iPacote;
                Array.Copy(aResposta, iPosicao, aPacote, 8, iQtd);
                oStream.Write(aPacote, 0, aPacote.Length);
                iPosicao += iQtd;
            }
            while (iPosicao < aResposta.Length);
        }

        private void Responde_PreLogin()
        {
            // Opções: VERSION (6 bytes), ENCRYPTION = 2 (não suportada), INSTOPT = 0, MARS = 0
            byte[] aOpcoes = { 0, 1, 2, 4 };
            // Encryption is always reported as not supported, whatever the client sent. SQL Server
            // can negotiate TLS at this step.
            byte[][] aValores = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
            MemoryStream oResposta = new MemoryStream();
            int iOffset = aOpcoes.Length * 5 + 1;
            for (int i = 0; i < aOpcoes.Length; i++)
            {
                oResposta.WriteByte(aOpcoes[i]);
                oResposta.Write(new byte[] { (byte)(iOffset >> 8), (byte)iOffset, 0, (byte)aValores[i].Length }, 0, 4);
                iOffset += aValores[i].Length;
            }
            oResposta.WriteByte(0xFF);
            foreach (byte[] aValor in aValores)
                oResposta.Write(aValor, 0, aValor.Length);
            Envia(oResposta.ToArray());
        }

        /// <summary>
        /// Accepts every LOGIN7 without reading the user name or password. SQL Server checks them
        /// and answers a bad login with an error instead of LOGINACK.
        /// </summary>
        private void Responde_Login(byte[] aLogin)
        {
            string sBaseDados = Encoding.Unicode.GetString(aLogin, BitConverter.ToUInt16(aLogin, 68), BitConverter.ToUInt16(aLogin, 70) * 2);
            if (sBaseDados == string.Empty)
                sBaseDados = "master";
            int iPedido = BitConverter.ToInt32(aLogin, 8);

            MemoryStream oResposta = new MemoryStream();
            BinaryWriter oTokens = new BinaryWriter(oResposta);
            // Reports a switch to the requested database, but every session uses the same SQLite
            // database whatever name was asked. SQL Server changes to that database, or refuses
            // the login when the database does not exist.
            EnvChange(oTokens, 1, Texto_B(sBaseDados), Texto_B("master"));
            EnvChange(oTokens, 7, Bytes_B(aCollation), Bytes_B(new byte[0]));

            // LOGINACK: interface SQL, TDS 7.4 (0x74000004, byte alto primeiro), nome e versão
            byte[] aNome = Texto_B("SqlServer stand-in");
            oTokens.Write((byte)0xAD);
            oTokens.Write((ushort)(1 + 4 + aNome.Length + 4));
            oTokens.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
            oTokens.Write(aNome);
            oTokens.Write(new byte[] { 15, 0, 0x07, 0xD0 });

            bool bTamanho = iPedido >= 512 && iPedido <= 32767;
            if (bTamanho)
                EnvChange(oTokens, 4, Texto_B(iPedido.ToString()), Texto_B(iTamanhoPacote.ToString()));
            oTokens.Write(Done(0, 0, 0));
            Envia(oResposta.ToArray());
            if (bTamanho)
                iTamanhoPacote = iPedido;
        }

        /// <summary>
        /// Pedidos de transação: 5 inicia, 7 confirma, 8 desfaz.
        /// </summary>
        private void Executa_Transacao(byte[] aDados)
        {
            // Only begin, commit and rollback are handled, and the isolation level and name that
            // can follow are ignored. Other requests, such as save points, get an error, while SQL
            // Server supports them.
            int iPedido = BitConverter.ToUInt16(aDados, BitConverter.ToInt32(aDados, 0));
            MemoryStream oResposta = new MemoryStream();
            BinaryWriter oTokens = new BinaryWriter(oResposta);
            try
            {
                switch (iPedido)
                {
                    case 5:
                        Executa_Sql("BEGIN");
                        iTransacao = Interlocked.Increment(ref iUltimaTransacao);
                        EnvChange(oTokens, 8, Bytes_B(BitConverter.GetBytes(iTransacao)), Bytes_B(new byte[0]));
                        break;
                    case 7:
                    case 8:
                        Executa_Sql(iPedido == 7 ? "COMMIT" : "ROLLBACK");
                        EnvChange(oTokens, (byte)(iPedido == 7 ? 9 : 10), Bytes_B(new byte[0]), Bytes_B(BitConverter.GetBytes(iTransacao)));
                        iTransacao = 0;
                        break;
                    default:
                        throw new InvalidOperationException("Pedido de transação " + iPedido + " não suportado");
                }
                oTokens.Write(Done(0, 0, 0));
            }
            catch (Exception oErro) when (oErro is SqliteException || oErro is InvalidOperationException)
            {
                Erro(oTokens, oErro.Message);
                oTokens.Write(Done(DONE_ERRO, 0, 0));
            }
            Envia(oResposta.ToArray());
        }

        private void Executa_Sql(string sSql)
        {
            using (SqliteCommand oComando = new SqliteCommand(sSql, oBanco))
                oComando.ExecuteNonQuery();
        }

        /// <summary>
        /// Roda cada comando do lote e devolve resultados, contagens ou o erro do SQLite; o
        /// primeiro erro encerra o lote.
        /// </summary>
        private void Executa_Lote(byte[] aDados)
        {
            int iCabecalhos = BitConverter.ToInt32(aDados, 0);
            List<string> oComandos = Separa_Comandos(Encoding.Unicode.GetString(aDados, iCabecalhos, aDados.Length - iCabecalhos));
            MemoryStream oResposta = new MemoryStream();
            BinaryWriter oTokens = new BinaryWriter(oResposta);

            if (oComandos.Count == 0)
                oTokens.Write(Done(0, 0, 0));

            for (int i = 0; i < oComandos.Count; i++)
            {
                ushort iMais = (ushort)(i < oComandos.Count - 1 ? DONE_MAIS : 0);
                string sSql = Traduz(oComandos[i]);
                try
                {
                    using (SqliteCommand oComando = new SqliteCommand(sSql, oBanco))
                    using (SqliteDataReader oLeitor = oComando.ExecuteReader())
                    {
                        if (oLeitor.FieldCount > 0)
                        {
                            int iLinhas = Resultado(oTokens, oLeitor);
                            oTokens.Write(Done((ushort)(DONE_CONTAGEM | iMais), CMD_SELECT, iLinhas));
                        }
                        else
                        {
                            ushort iComando = Tipo_Comando(sSql);
                            if (iComando != 0)
                                oTokens.Write(Done((ushort)(DONE_CONTAGEM | iMais), iComando, oLeitor.RecordsAffected));
                            else
                                oTokens.Write(Done(iMais, 0, 0));
                        }
                    }
                }
                catch (SqliteException oErro)
                {
                    Erro(oTokens, oErro.Message);
                    oTokens.Write(Done(DONE_ERRO, 0, 0));
                    break;
                }
            }
            Envia(oResposta.ToArray());
        }

        /// <summary>
        /// Separa o lote nos ";" que ficam fora de aspas e colchetes.
        /// </summary>
        private static List<string> Separa_Comandos(string sLote)
        {
            List<string> oComandos = new List<string>();
            char cFecha = '\0';
            int iInicio = 0;
            for (int i = 0; i <= sLote.Length; i++)
            {
                char c = i < sLote.Length ? sLote[i] : ';';
                if (cFecha != '\0')
                {
                    if (c == cFecha)
                        cFecha = '\0';
                }
                else if (c == '\'' || c == '"')
                    cFecha = c;
                else if (c == '[')
                    cFecha = ']';
                else if (c == ';')
                {
                    string sComando = sLote.Substring(iInicio, Math.Min(i, sLote.Length) - iInicio).Trim();
                    if (sComando != string.Empty)
                        oComandos.Add(sComando);
                    iInicio = i + 1;
                }
            }
            return oComandos;
        }

        /// <summary>
        /// Os dois trechos de T-SQL que a biblioteca escreve: " with(nolock) " sai, e " TOP n "
        /// logo depois do SELECT vira LIMIT n no fim.
        /// </summary>
        private static string Traduz(string sSql)
        {
            // Any other T-SQL reaches SQLite unchanged, so statements SQLite does not accept end
            // in a SQLite error where SQL Server would run them.
            sSql = Regex.Replace(sSql, @"\s+with\s*\(\s*nolock\s*\)", " ", RegexOptions.IgnoreCase);
            Match oTop = Regex.Match(sSql, @"^SELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (oTop.Success)
                sSql = "SELECT " + sSql.Substring(oTop.Length).TrimEnd() + " LIMIT " + oTop.Groups[1].Value;
            return sSql;
        }

        private static ushort Tipo_Comando(string sSql)
        {
            switch (sSql.Split(new[] { ' ', '\t', '\r', '\n' }, 2)[0].ToUpperInvariant())
            {
                case "INSERT": return CMD_INSERT;
                case "DELETE": return CMD_DELETE;
                case "UPDATE": return CMD_UPDATE;
            }
            return 0;
        }

        /// <summary>
        /// COLMETADATA e um ROW por linha. O tipo de cada coluna sai dos valores que o SQLite
        /// devolveu: inteiros (INTN 4, ou 8 quando não cabem), reais (FLTN 8), texto (NVARCHAR)
        /// e blobs (VARBINARY); uma coluna só de NULL vai como texto.
        /// </summary>
        private static int Resultado(BinaryWriter oTokens, SqliteDataReader oLeitor)
        {
            int iColunas = oLeitor.FieldCount;
            List<object[]> oLinhas = new List<object[]>();
            while (oLeitor.Read())
            {
                object[] aValores = new object[iColunas];
                oLeitor.GetValues(aValores);
                oLinhas.Add(aValores);
            }

            Tipo[] aTipos = new Tipo[iColunas];
            int[] aTamanhos = new int[iColunas];
            for (int c = 0; c < iColunas; c++)
            {
                bool bInteiro = false, bReal = false, bTexto = false, bBinario = false;
                aTamanhos[c] = 4;
                foreach (object[] aLinha in oLinhas)
                {
                    object oValor = aLinha[c];
                    if (oValor is long)
                    {
                        bInteiro = true;
                        if ((long)oValor > int.MaxValue || (long)oValor < int.MinValue)
                            aTamanhos[c] = 8;
                    }
                    else if (oValor is double)
                        bReal = true;
                    else if (oValor is byte[])
                        bBinario = true;
                    else if (!(oValor is DBNull))
                        bTexto = true;
                }
                // Types come from the values returned, not from the table. A result with no rows
                // sends every column as NVARCHAR, and integers mixed with reals go as FLTN. SQL
                // Server sends each column's declared type.
                if (bBinario && !bInteiro && !bReal && !bTexto)
                    aTipos[c] = Tipo.Binario;
                else if (bTexto || bBinario || (!bInteiro && !bReal))
                    aTipos[c] = Tipo.Texto;
                else
                    aTipos[c] = bReal ? Tipo.Real : Tipo.Inteiro;
            }

            oTokens.Write((byte)0x81);
            oTokens.Write((ushort)iColunas);
            for (int c = 0; c < iColunas; c++)
            {
                oTokens.Write((uint)0);
                oTokens.Write((ushort)0x0001);
                switch (aTipos[c])
                {
                    case Tipo.Inteiro: oTokens.Write(new byte[] { 0x26, (byte)aTamanhos[c] }); break;
                    case Tipo.Real: oTokens.Write(new byte[] { 0x6D, 8 }); break;
                    case Tipo.Texto: oTokens.Write((byte)0xE7); oTokens.Write((ushort)8000); oTokens.Write(aCollation); break;
                    case Tipo.Binario: oTokens.Write((byte)0xA5); oTokens.Write((ushort)8000); break;
                }
                oTokens.Write(Texto_B(oLeitor.GetName(c)));
            }

            foreach (object[] aLinha in oLinhas)
            {
                oTokens.Write((byte)0xD1);
                for (int c = 0; c < iColunas; c++)
                {
                    object oValor = aLinha[c];
                    bool bNulo = oValor is DBNull;
                    switch (aTipos[c])
                    {
                        case Tipo.Inteiro:
                            oTokens.Write((byte)(bNulo ? 0 : aTamanhos[c]));
                            if (!bNulo && aTamanhos[c] == 4)
                                oTokens.Write((int)(long)oValor);
                            else if (!bNulo)
                                oTokens.Write((long)oValor);
                            break;
                        case Tipo.Real:
                            oTokens.Write((byte)(bNulo ? 0 : 8));
                            if (!bNulo)
                                oTokens.Write(Convert.ToDouble(oValor));
                            break;
                        case Tipo.Texto:
                        case Tipo.Binario:
                            // Até 8000 bytes por valor; NULL é 0xFFFF
                            byte[] aBytes = bNulo ? null : oValor as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(oValor, System.Globalization.CultureInfo.InvariantCulture));
                            oTokens.Write((ushort)(bNulo ? 0xFFFF : aBytes.Length));
                            if (!bNulo)
                                oTokens.Write(aBytes);
                            break;
                    }
                }
            }
            return oLinhas.Count;
        }

        /// <summary>
        /// ERROR de classe 16 com a mensagem do SQLite.
        /// </summary>
        private static void Erro(BinaryWriter oTokens, string sMensagem)
        {
            byte[] aMensagem = Encoding.Unicode.GetBytes(sMensagem);
            byte[] aServidor = Texto_B("127.0.0.1");
            oTokens.Write((byte)0xAA);
            oTokens.Write((ushort)(4 + 1 + 1 + 2 + aMensagem.Length + aServidor.Length + 1 + 4));
            // Every error goes out as number 50000, state 1, class 16, with SQLite's text. SQL
            // Server sends the number, state and class of the actual error.
            oTokens.Write(50000);
            oTokens.Write((byte)1);
            oTokens.Write((byte)16);
            oTokens.Write((ushort)sMensagem.Length);
            oTokens.Write(aMensagem);
            oTokens.Write(aServidor);
            oTokens.Write((byte)0);
            oTokens.Write(1);
        }

        private static void EnvChange(BinaryWriter oTokens, byte iTipo, byte[] aNovo, byte[] aAntigo)
        {
            oTokens.Write((byte)0xE3);
            oTokens.Write((ushort)(1 + aNovo.Length + aAntigo.Length));
            oTokens.Write(iTipo);
            oTokens.Write(aNovo);
            oTokens.Write(aAntigo);
        }

        private static byte[] Done(ushort iStatus, ushort iComando, long iLinhas)
        {
            byte[] aDone = new byte[13];
            aDone[0] = 0xFD;
            BitConverter.GetBytes(iStatus).CopyTo(aDone, 1);
            BitConverter.GetBytes(iComando).CopyTo(aDone, 3);
            BitConverter.GetBytes(iLinhas).CopyTo(aDone, 5);
            return aDone;
        }

        // B_VARCHAR: tamanho em caracteres (1 byte) e UCS-2
        private static byte[] Texto_B(string sTexto)
        {
            byte[] aTexto = Encoding.Unicode.GetBytes(sTexto);
            byte[] aRetorno = new byte[aTexto.Length + 1];
            aRetorno[0] = (byte)sTexto.Length;
            aTexto.CopyTo(aRetorno, 1);
            return aRetorno;
        }

        // B_VARBYTE: tamanho em bytes (1 byte) e os bytes
        private static byte[] Bytes_B(byte[] aBytes)
        {
            byte[] aRetorno = new byte[aBytes.Length + 1];
            aRetorno[0] = (byte)aBytes.Length;
            aBytes.CopyTo(aRetorno, 1);
            return aRetorno;
        }
    }
}
