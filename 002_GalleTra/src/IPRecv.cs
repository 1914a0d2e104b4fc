using System;
using System.Collections;
using System.Collections.Generic;

namespace GalleTra
{
    /// <summary>
    /// Classe reponsável por criar mensagens completas que chegam dentro de buffers de tamanhos diversos
    /// Nota: Cabe ao usuário desta Classe providenciar a transmissão implementando a Formatação de Header no transmissor
    /// Ex1.: https://fw.stackexchange.com/questions/19841/limit-tcp-packet-size
    /// Ex2.: https://stackoverflow.com/questions/627505/why-does-tcp-ip-sockets-read-only-read-1024-bytes-at-a-time
    /// Ex3.: http://www.codeguru.com/csharp/csharp/cs_network/sockets/article.php/c7695/TCP-IP-Client-Sockets-in-C.htm
    /// Ex4.: https://www.codeproject.com/Articles/1039/Simple-Application-Protocol-over-TCP
    /// 
    /// ATENÇÃO, esta classe originalmente usa um protocolo de 2 pessoas, eu tô usando como um protocolo de N pessoas 
    /// </summary>
    public class IPRecv
    {
        /// <summary>
        /// A frame is the header of qtdBytesHeader bytes followed by the body; the header value
        /// counts only the body, so a stored frame is header plus body and the header is stripped
        /// on read.
        /// </summary>
        public enum fmtHeader
        {
            fmtNenhum = 0,  // Sem Header, tudo que chega é mensagem, não tem controle de MAX_MENSAGEM_SIZE
            fmtIntel = 1,   // Int Inteiro de 4 Bytes no formato Intel
            fmtUnix = 2,    // Int Inteiro de 4 Bytes no formato Unix
            /// <summary>
            /// The ASCII header text is parsed with StrToInt; the sender writes the length
            /// zero-padded to the header width and keeps only the first tamHeader characters.
            /// </summary>
            fmtAscii = 3    // Formatado em tamanho, ASCII. Exemplo: 10000 caracteres = "00000000100.", 20000 caracteres = "00000002000." 
        }

        // Para saber da quantidade de Bytes do Header       
        public int qtdBytesHeader;

        // Para saber o formato do Campo Header       
        public fmtHeader formatoHeader;

        // Se o sistema receber um pacote de tamanho maior que o esperado, o corpo deste
        // pacote sera desconsiderado, tambem o que vier nos proximos (devido a estouro de buffer).
        private uint tamMaxMensagem;

        // Bytes do corpo de um quadro maior que o máximo que ainda faltam descartar
        private uint qtdBytesDescartar = 0;

        /// <summary>
        /// Used only to parse the ASCII header.
        /// </summary>
        private Funcoes oFuncoes = new Funcoes();

        // Agrupamento de Bytes da Recepção de 1 Pacote
        private List<Byte> TextoTotal = new List<byte>();

        // Guarda aonde começa e termina uma Mensagem
        private ArrayList tabMensagens = new ArrayList();


        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="qtdBytesHeader"></param>
        /// <param name="formatoHeader"></param>
        /// <param name="tamMaxMensagem"></param>
        public IPRecv(int qtdBytesHeader, fmtHeader formatoHeader, uint tamMaxMensagem)
        {
            // qtdBytesHeader must not exceed 4 for the binary formats, since the length is summed
            // into a 32-bit unsigned value and higher factors overflow.
            this.qtdBytesHeader = qtdBytesHeader;
            this.formatoHeader = formatoHeader;
            this.tamMaxMensagem = tamMaxMensagem;
        }


        /// <summary>
        /// Limpa as pendencias
        /// </summary>
        public void Clear()
        {
            TextoTotal.Clear();
            tabMensagens.Clear();
            qtdBytesDescartar = 0;
        }


        /// <summary>
        /// Calcula do Header o tamanho da mensagem completa
        /// </summary>
        private uint CalculaTamanhoTotal()
        {
            UInt32 tam;
            int i;
            UInt32 factor;

            // Only called once TextoTotal holds at least qtdBytesHeader bytes; the first bytes of
            // TextoTotal are always the header of the frame being built.
            if (formatoHeader == fmtHeader.fmtIntel)
            {
                // Na Intel os bytes menos significativos vem antes e os mais significativos
                tam = 0;
                for (i = 0; i < qtdBytesHeader; i++)
                {
                    // Little-endian: byte i weighs 256^i. With a 2-byte header, bytes 0x10 0x27
                    // give 0x10 + 0x27*256 = 10000.
                    factor = (uint)Math.Pow(256, i);
                    // Depois tem que fazer o typecast porque ocorre conversao 
                    tam += (UInt32)TextoTotal[i] * factor;
                }
                return tam;
            }
            else if (formatoHeader == fmtHeader.fmtUnix)
            {
                // Na Unix os bytes mais significativos vem antes e os menos significativos
                tam = 0;
                for (i = 0; i < qtdBytesHeader; i++)
                {
                    // Big-endian: byte i weighs 256^(n-i-1). With a 2-byte header, bytes 0x27 0x10
                    // give 0x27*256 + 0x10 = 10000.
                    factor = (uint)Math.Pow(256, (qtdBytesHeader - i - 1));
                    // Depois tem que fazer o typecast porque ocorre conversao 
                    tam += (UInt32)TextoTotal[i] * factor;
                }
                return tam;
            }
            else if (formatoHeader == fmtHeader.fmtAscii)
            {
                byte[] tmp = new byte[qtdBytesHeader];

                // Only the header bytes are decoded; the body already appended after them is
                // ignored here.
                TextoTotal.CopyTo(0, tmp, 0, qtdBytesHeader);
                string sVlrTamMsg = System.Text.Encoding.Default.GetString(tmp);
                tam = (uint)oFuncoes.StrToInt(sVlrTamMsg);
                return tam;
            }
            else
                return 0;
        }


        /// <summary>
        /// Formata o campo Header para ser enviado na transmissão
        /// </summary>
        public static byte[] FormataHeaderTx(uint tam, fmtHeader fmtHeader, int tamHeader)
        {
            // A length with more digits than tamHeader is cut to its leading digits, so the
            // receiver reads a different size. Example: 12345 with tamHeader 4 becomes "1234".
            if (fmtHeader == IPRecv.fmtHeader.fmtAscii)
            {
                // Não tem inteiro de 5 bytes, então ASCII precisa de formatação especial
                string strTam = tam.ToString().PadLeft(tamHeader, '0').Substring(0, tamHeader);
                return System.Text.Encoding.Default.GetBytes(strTam);
            }

            // Higher bytes beyond tamHeader are dropped: 70000 in a 2-byte header sends 70000 mod
            // 65536 = 4464.
            if (fmtHeader == IPRecv.fmtHeader.fmtIntel)
            {
                // Invertido (na Intel os bytes menos significativos vem antes e os mais significativos)
                byte[] buffer = new byte[tamHeader];
                for (int i = 0; i < tamHeader; i++)
                {
                    buffer[i] = (byte)(tam % 256);
                    tam /= 256;
                }
                return buffer;
            }

            if (fmtHeader == IPRecv.fmtHeader.fmtUnix)
            {
                // Do Jeito Certo (na Unix os bytes mais significativos vem antes e os menos significativos)
                byte[] buffer = new byte[tamHeader];
                for (int i = 0; i < tamHeader; i++)
                {
                    buffer[tamHeader - i - 1] = (byte)(tam % 256);
                    tam /= 256;
                }
                return buffer;
            }

            // With no header nothing is prefixed, so the receiver treats every received chunk as
            // one message.
            if (fmtHeader == IPRecv.fmtHeader.fmtNenhum)
                return new byte[0];

            // Any other enum value yields null, and callers that read the array length fail on it.
            return null;
        }


        /// <summary>
        /// Veririca se tem alguma mensagem completa
        /// </summary>
        public bool TemMensagemCompleta()
        {
            // Messages are returned in arrival order (FIFO) by the getters below.
            return tabMensagens.Count > 0;
        }


        /// <summary>
        /// Pega uma mensagem completa
        /// </summary>
        /// <returns></returns>
        public byte[] GetMensagemCompleta()
        {
            // Verifica se tem alguma mensagem completa
            if (tabMensagens.Count > 0)
            {
                // Pega a mensagem a partir do primeiro elemento da tabela de mensagens
                byte[] mensagem = (byte[])tabMensagens[0];
                // Remove da Tabela de Mensagens a mensagem no primeiro elemento
                tabMensagens.RemoveAt(0);
                // Returns the stored array itself, header included, without copying.
                return mensagem;
            }
            // Retorna uma mensagem vazia
            return null;
        }


        /// <summary>
        /// Pega uma mensagem completa, removendo o Header do início dela
        /// </summary>
        public byte[] GetMensagemCompletaSemHeader()
        {
            // Verifica se tem alguma mensagem completa
            if (tabMensagens.Count > 0)
            {
                // Pega a mensagem a partir do primeiro elemento da tabela de mensagens
                byte[] mensagem = (byte[])tabMensagens[0];
                // Remove da Tabela de Mensagens a mensagem no primeiro elemento
                tabMensagens.RemoveAt(0);

                // Remove o HEADER
                byte[] mensagemNova = new byte[mensagem.Length - qtdBytesHeader];
                // Assumes every stored frame starts with a header; with fmtNenhum qtdBytesHeader
                // should be 0 or whole chunks lose their first bytes.
                Array.Copy(mensagem, qtdBytesHeader, mensagemNova, 0, mensagem.Length - qtdBytesHeader);
                return mensagemNova;
            }
            // Retorna uma mensagem vazia
            return null;
        }

        /// <summary>
        /// Versao nova da insere
        /// </summary>
        public void Insere(byte[] Dados)
        {
            // Dados may contain part of a frame, exactly one frame, or several frames; state
            // carried in TextoTotal joins pieces across calls.
            uint qtdBytesDados = (uint)Dados.Length;
            // Indice do Começo de Texto no Pacote
            uint index = 0;

            // Without a header no reassembly is done: each chunk is one message and the size limit
            // is not applied.
            if (formatoHeader == fmtHeader.fmtNenhum)
            {
                tabMensagens.Add(Dados);
            }
            else
            {
                // Skips what is left of the body of an oversized frame
                uint qtdDescartada = Math.Min(qtdBytesDescartar, qtdBytesDados);
                qtdBytesDescartar -= qtdDescartada;
                qtdBytesDados -= qtdDescartada;
                index += qtdDescartada;

                // Fills the header first, one byte at a time; if the chunk ends before the header
                // is complete, the partial header waits in TextoTotal for the next call.
                while (true)
                {
                    if (qtdBytesDados == 0)
                        return;
                    // Once the header is complete, later calls skip straight to body handling with
                    // the header bytes already at the front of TextoTotal.
                    if (TextoTotal.Count >= qtdBytesHeader)
                        break;
                    TextoTotal.Add(Dados[index++]);
                    qtdBytesDados--;
                }
                // Recomputed on every call for the pending frame, since only TextoTotal keeps the
                // state between calls.
                UInt32 tamMensagem = CalculaTamanhoTotal();

                // Se tiver solicitando o tamanho maximo da mensagem (e Journalzao estiver muito Gordo)
                if (tamMensagem > tamMaxMensagem)
                {
                    // O corpo é descartado, neste e nos próximos pacotes, e o resto segue adiante
                    TextoTotal.Clear();
                    qtdBytesDescartar = tamMensagem;
                    byte[] proximoTexto = new byte[qtdBytesDados];
                    Array.Copy(Dados, index, proximoTexto, 0, qtdBytesDados);
                    Insere(proximoTexto);
                }
                else
                {
                    // Body bytes still missing: declared length minus body bytes already held.
                    // Example: length 100, TextoTotal holds 2 header + 30 body bytes, so 70 are
                    // missing.
                    uint tamTextoTrafegado = (uint)(tamMensagem - (TextoTotal.Count - qtdBytesHeader));

                    // The chunk ends inside this frame: keep it all and wait for more.
                    if (qtdBytesDados < tamTextoTrafegado)
                    {
                        // Pegar o texto (tudo que chegou)
                        for (int i = 0; i < qtdBytesDados; i++)
                            TextoTotal.Add(Dados[index++]);
                    }
                    else
                    {
                        // 1 - Pegar o texto
                        for (int i = 0; i < tamTextoTrafegado; i++)
                            TextoTotal.Add(Dados[index++]);

                        // 2 - Atualiza quantidade de bytes em Dados
                        qtdBytesDados -= tamTextoTrafegado;

                        // 3 - Acabou a TextoTotal, então faz a inclusão do 
                        // Texto Completo em uma determinada posição da memória RAM,
                        // antes de limpar a TextoTotal.
                        if (tamMensagem > 0)
                        {
                            // Cria Buffer de bytes para armazenar os dados do TextoTotal
                            byte[] mensagemCompleta = new byte[TextoTotal.Count];

                            // Transfere os bytes de texto para o Buffer criado acima
                            TextoTotal.CopyTo(mensagemCompleta);

                            // Insere o Buffer no final do Array tabMensagens
                            tabMensagens.Add(mensagemCompleta);
                        }

                        // 5 - limpa e deixa pronto para a próxima TextoTotal
                        TextoTotal.Clear();

                        // 6 - Verifica se tem mais dados (próximas mensagens) a ser adicionado
                        if (qtdBytesDados != 0)
                        {
                            // The rest of the chunk starts the next frame and is handled by a
                            // recursive call, so a chunk with many small frames nests one call per
                            // frame.
                            byte[] proximoTextoTotal = new byte[qtdBytesDados];
                            Array.Copy(Dados, index, proximoTextoTotal, 0, qtdBytesDados);
                            // Copying makes index restart at 0 for the next frame.
                            Insere(proximoTextoTotal);
                        }
                    }
                }
            }
        }
    }
}
