/*
 * Tests ServidorSocket and ClienteSocket over loopback, together with the IPRecv framing they use.
 * Servidor and Cliente wrap one socket each and push every event into concurrent queues, because
 * events arrive on pool threads. The tests then poll those queues with Espera until an expected
 * count is reached. Framed traffic needs both ends to agree on header format and size, while
 * fmtNenhum hands each received chunk over as a whole message. Text goes through Windows-1252, so
 * "ç" is a single byte.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GalleTra;
using Xunit;

public class SocketTests
{
    private static Encoding oEncoding = Encoding.GetEncoding("Windows-1252");

    // Espera limitada pela condição, que os eventos chegam em threads do pool
    private static void Espera(Func<bool> bCondicao)
    {
        // Polls every 10 ms and fails the test after 10 s instead of hanging.
        DateTime dtLimite = DateTime.Now.AddSeconds(10);
        while (!bCondicao())
        {
            Assert.True(DateTime.Now < dtLimite, "tempo esgotado esperando o evento");
            Thread.Sleep(10);
        }
    }

    private class Servidor
    {
        public ServidorSocket oSocket = new ServidorSocket();
        public ConcurrentQueue<int> oConectados = new ConcurrentQueue<int>();
        public ConcurrentQueue<int> oDesconectados = new ConcurrentQueue<int>();
        public ConcurrentQueue<string> oRecebidos = new ConcurrentQueue<string>();
        public ConcurrentQueue<string> oErros = new ConcurrentQueue<string>();
        /// <summary>
        /// Each Servidor takes its own free port, so tests do not clash over one listener.
        /// </summary>
        public int iPorta = ServidorSql.Porta_Livre();

        public Servidor(IPRecv.fmtHeader iTipo, int iTamanho)
        {
            oSocket.TipoHeader = iTipo;
            oSocket.TamanhoHeader = iTamanho;
            oSocket.OnConnected += (s, i) => oConectados.Enqueue(i);
            oSocket.OnDisconnected += (s, i, c, m) => oDesconectados.Enqueue(i);
            // Each entry is prefixed with the connection index, e.g. "0:pergunta", so tests can
            // tell clients apart.
            oSocket.OnDataReceived += (s, i, d) => oRecebidos.Enqueue(i + ":" + oEncoding.GetString(d));
            oSocket.OnError += (s, i, c, m) => oErros.Enqueue(m);
            // Listening starts only after the handlers are attached, so no early event is lost.
            Assert.True(oSocket.StartListening(iPorta));
        }
    }

    private class Cliente
    {
        public ClienteSocket oSocket = new ClienteSocket();
        public ConcurrentQueue<string> oRecebidos = new ConcurrentQueue<string>();
        public ConcurrentQueue<string> oDesconexoes = new ConcurrentQueue<string>();
        public ConcurrentQueue<string> oErros = new ConcurrentQueue<string>();

        public Cliente(IPRecv.fmtHeader iTipo, int iTamanho)
        {
            oSocket.TipoHeader = iTipo;
            oSocket.TamanhoHeader = iTamanho;
            oSocket.OnDataReceived += (c, d) => oRecebidos.Enqueue(oEncoding.GetString(d));
            // Entries hold the code and the message, e.g. "0:OK" for a close made by the server.
            oSocket.OnDisconnected += (c, i, m) => oDesconexoes.Enqueue(i + ":" + m);
            oSocket.OnError += (c, i, m) => oErros.Enqueue(m);
        }

        public void Conecta(int iPorta)
        {
            Assert.True(oSocket.StartConnecting("127.0.0.1", iPorta));
            // StartConnecting returns before the connection completes, hence the wait.
            Espera(() => oSocket.Connected());
        }

        public void Envia(string sTexto)
        {
            Assert.True(oSocket.SendData(oEncoding.GetBytes(sTexto)));
        }
    }

    [Fact]
    public void Servidor_E_Clientes_Trocam_Mensagens_Inteiras()
    {
        Servidor oServidor = new Servidor(IPRecv.fmtHeader.fmtIntel, 4);
        Cliente oUm = new Cliente(IPRecv.fmtHeader.fmtIntel, 4);
        Cliente oDois = new Cliente(IPRecv.fmtHeader.fmtIntel, 4);
        oUm.Conecta(oServidor.iPorta);
        // Waiting after each connect fixes the order, so oUm gets index 0 and oDois index 1.
        Espera(() => oServidor.oConectados.Count == 1);
        oDois.Conecta(oServidor.iPorta);
        Espera(() => oServidor.oConectados.Count == 2);
        Assert.Equal(new[] { 0, 1 }, oServidor.oConectados.ToArray());

        for (int i = 0; i < 50; i++)
            oUm.Envia("mensagem " + i + " " + new string('x', i * 100));
        oDois.Envia("do dois");
        Espera(() => oServidor.oRecebidos.Count == 51);
        // Only client 0's messages are compared in order, because client 1's single message may
        // interleave anywhere.
        Assert.Equal(Enumerable.Range(0, 50).Select(i => "0:mensagem " + i + " " + new string('x', i * 100)), oServidor.oRecebidos.Where(s => s.StartsWith("0:")));
        Assert.Contains("1:do dois", oServidor.oRecebidos);

        Assert.Equal(new List<string> { "Index=0 IP=127.0.0.1", "Index=1 IP=127.0.0.1" }, oServidor.oSocket.Retorna_IPs_Conectados());
        Assert.Equal(0, oServidor.oSocket.Retorna_Indice_Socket("127.0.0.1"));
        Assert.Equal(-1, oServidor.oSocket.Retorna_Indice_Socket("10.0.0.1"));

        Assert.True(oServidor.oSocket.SendData(1, oEncoding.GetBytes("só para o dois")));
        oServidor.oSocket.Envia_Mensagens(oEncoding.GetBytes("para todos"));
        // With an index, Envia_Mensagens sends only to that connection; without one, it sends to
        // all.
        oServidor.oSocket.Envia_Mensagens(oEncoding.GetBytes("para o um"), 0);
        Espera(() => oUm.oRecebidos.Count == 2 && oDois.oRecebidos.Count == 2);
        Assert.Equal(new[] { "para todos", "para o um" }, oUm.oRecebidos.ToArray());
        Assert.Equal(new[] { "só para o dois", "para todos" }, oDois.oRecebidos.ToArray());

        oUm.oSocket.CloseConnection();
        Espera(() => oServidor.oDesconectados.Count == 1);
        Assert.Equal(0, oServidor.oDesconectados.Single());
        // O fechamento local encerra a recepção sem OnError
        Espera(() => oUm.oSocket.sFuncao != String.Empty);
        Assert.Empty(oUm.oErros);
        // The closed slot keeps index 0 with an empty IP, so the other client's index does not
        // shift.
        Assert.Equal(new List<string> { "Index=0 IP=", "Index=1 IP=127.0.0.1" }, oServidor.oSocket.Retorna_IPs_Conectados());

        oServidor.oSocket.CloseAllConnections();
        Espera(() => oServidor.oDesconectados.Count == 2);
        Assert.False(oServidor.oSocket.ConnectionConnected(1));
        Assert.Empty(oServidor.oErros);
        // O fechamento pelo servidor chega ao cliente como desconexão
        Espera(() => oDois.oDesconexoes.Count == 1);
        // A close by the server reaches the client with code 0 and message "OK".
        Assert.Equal("0:OK", oDois.oDesconexoes.Single());
        Assert.False(oDois.oSocket.Connected());

        oServidor.oSocket.StopListening();
        Assert.False(oServidor.oSocket.ListeningActive());
    }

    [Fact]
    public void Sem_Header_Cada_Pedaco_E_Uma_Mensagem()
    {
        // The header sizes differ between the ends (2 and 4), and the test expects fmtNenhum to
        // ignore them.
        Servidor oServidor = new Servidor(IPRecv.fmtHeader.fmtNenhum, 2);
        Cliente oCliente = new Cliente(IPRecv.fmtHeader.fmtNenhum, 4);
        oCliente.Conecta(oServidor.iPorta);
        oCliente.Envia("pergunta");
        Espera(() => oServidor.oRecebidos.Count == 1);
        Assert.Equal("0:pergunta", oServidor.oRecebidos.Single());
        oServidor.oSocket.SendData(0, oEncoding.GetBytes("resposta"));
        Espera(() => oCliente.oRecebidos.Count == 1);
        Assert.Equal("resposta", oCliente.oRecebidos.Single());
        oCliente.oSocket.CloseConnection();
        oServidor.oSocket.StopListening();
    }

    [Fact]
    public void IPRecv_Junta_E_Separa_Quadros_Em_Cada_Formato()
    {
        // Each format and size pair is round-tripped. ASCII uses five digits.
        var oFormatos = new[] { Tuple.Create(IPRecv.fmtHeader.fmtIntel, 2), Tuple.Create(IPRecv.fmtHeader.fmtIntel, 4),
            Tuple.Create(IPRecv.fmtHeader.fmtUnix, 2), Tuple.Create(IPRecv.fmtHeader.fmtUnix, 4), Tuple.Create(IPRecv.fmtHeader.fmtAscii, 5) };
        // The 300-character message needs more than one length byte, which exposes the byte order.
        string[] aMensagens = { "primeira", new string('m', 300), "c" };

        foreach (var oFormato in oFormatos)
        {
            List<byte> oFluxo = new List<byte>();
            foreach (string sMensagem in aMensagens)
            {
                oFluxo.AddRange(IPRecv.FormataHeaderTx((uint)sMensagem.Length, oFormato.Item1, oFormato.Item2));
                oFluxo.AddRange(oEncoding.GetBytes(sMensagem));
            }

            // Tudo de uma vez, e byte a byte
            IPRecv oJunto = new IPRecv(oFormato.Item2, oFormato.Item1, 1000);
            oJunto.Insere(oFluxo.ToArray());
            IPRecv oPicado = new IPRecv(oFormato.Item2, oFormato.Item1, 1000);
            foreach (byte b in oFluxo)
                oPicado.Insere(new[] { b });

            foreach (IPRecv oRecv in new[] { oJunto, oPicado })
            {
                List<string> oLidas = new List<string>();
                // Drains every complete frame; both feeds must yield the same three messages.
                while (oRecv.TemMensagemCompleta())
                    oLidas.Add(oEncoding.GetString(oRecv.GetMensagemCompletaSemHeader()));
                Assert.Equal(aMensagens, oLidas);
            }
        }

        // 300 is 0x012C. fmtIntel with two bytes gives 2C 01, fmtUnix with four bytes gives 00 00
        // 01 2C, and fmtAscii with four digits gives "0300".
        Assert.Equal(new byte[] { 0x2C, 0x01 }, IPRecv.FormataHeaderTx(300, IPRecv.fmtHeader.fmtIntel, 2));
        Assert.Equal(new byte[] { 0x00, 0x00, 0x01, 0x2C }, IPRecv.FormataHeaderTx(300, IPRecv.fmtHeader.fmtUnix, 4));
        Assert.Equal("0300", Encoding.ASCII.GetString(IPRecv.FormataHeaderTx(300, IPRecv.fmtHeader.fmtAscii, 4)));
        Assert.Empty(IPRecv.FormataHeaderTx(300, IPRecv.fmtHeader.fmtNenhum, 0));

        // With a maximum of 1, a longer chunk still comes through whole. Without a header each
        // insert is one message, and a second read returns null.
        IPRecv oNenhum = new IPRecv(0, IPRecv.fmtHeader.fmtNenhum, 1);
        oNenhum.Insere(oEncoding.GetBytes("pedaço maior que o máximo"));
        Assert.Equal("pedaço maior que o máximo", oEncoding.GetString(oNenhum.GetMensagemCompleta()));
        Assert.Null(oNenhum.GetMensagemCompleta());
    }

    [Fact]
    public void IPRecv_Descarta_Quadro_Maior_Que_O_Maximo()
    {
        IPRecv oRecv = new IPRecv(2, IPRecv.fmtHeader.fmtIntel, 10);
        // The 11-byte frame exceeds the maximum of 10 and is dropped together with its body.
        oRecv.Insere(IPRecv.FormataHeaderTx(11, IPRecv.fmtHeader.fmtIntel, 2).Concat(new byte[11]).ToArray());
        Assert.False(oRecv.TemMensagemCompleta());

        // Exactly 10 bytes is accepted, so the limit is inclusive.
        oRecv.Insere(IPRecv.FormataHeaderTx(10, IPRecv.fmtHeader.fmtIntel, 2).Concat(oEncoding.GetBytes("0123456789")).ToArray());
        Assert.Equal("0123456789", oEncoding.GetString(oRecv.GetMensagemCompletaSemHeader()));

        // O corpo do quadro grande que continua no pedaço seguinte também é descartado
        oRecv.Insere(IPRecv.FormataHeaderTx(11, IPRecv.fmtHeader.fmtIntel, 2).Concat(oEncoding.GetBytes("yyyyy")).ToArray());
        // Five body bytes in the previous insert plus six here complete the dropped frame (5 + 6 =
        // 11) before the 3-byte frame is decoded.
        oRecv.Insere(oEncoding.GetBytes("yyyyyy").Concat(IPRecv.FormataHeaderTx(3, IPRecv.fmtHeader.fmtIntel, 2)).Concat(oEncoding.GetBytes("abc")).ToArray());
        Assert.Equal("abc", oEncoding.GetString(oRecv.GetMensagemCompletaSemHeader()));

        // Quadro vazio não vira mensagem
        oRecv.Insere(new byte[] { 0, 0 });
        Assert.False(oRecv.TemMensagemCompleta());
    }

    [Fact]
    public void Erros_De_Conexao_E_De_Envio()
    {
        Cliente oCliente = new Cliente(IPRecv.fmtHeader.fmtIntel, 4);
        // Sending before connecting returns false and raises OnError with this text.
        Assert.False(oCliente.oSocket.SendData(new byte[] { 1 }));
        Assert.Equal("Erro em SendData: Conexão não está estabelecida", oCliente.oErros.Single());

        // The freed port has no listener. StartConnecting still returns true, and the refusal
        // arrives later as a disconnection with code 10061.
        Assert.True(oCliente.oSocket.StartConnecting("127.0.0.1", ServidorSql.Porta_Livre()));
        Espera(() => oCliente.oDesconexoes.Count == 1);
        Assert.Equal("10061:" + WSAError.StrWinsockError(10061, ""), oCliente.oDesconexoes.Single());
        Assert.Equal("WSAECONNREFUSED (10061): Conexão recusada", WSAError.StrWinsockError(10061, ""));
        // An unknown code returns the fallback string.
        Assert.Equal("outro", WSAError.StrWinsockError(1, "outro"));

        Servidor oServidor = new Servidor(IPRecv.fmtHeader.fmtIntel, 4);
        oCliente.Conecta(oServidor.iPorta);
        Assert.False(oCliente.oSocket.SendData(new byte[0]));
        Assert.Equal("Erro em SendData: Buffer de dados de tamanho 0", oCliente.oErros.Last());
        Espera(() => oServidor.oConectados.Count == 1);
        Assert.False(oServidor.oSocket.SendData(0, new byte[0]));
        // Only one error is expected, the empty-buffer one, so a send to an unused index returns
        // false without OnError.
        Assert.False(oServidor.oSocket.SendData(5, new byte[] { 1 }));
        Assert.Equal("Erro em SendData: Buffer de dados de tamanho 0", oServidor.oErros.Single());
        // Listening again on a port already in use fails.
        Assert.False(oServidor.oSocket.StartListening(oServidor.iPorta));
        oCliente.oSocket.CloseConnection();
        oServidor.oSocket.StopListening();

        // Um OnConnected que falha não impede as próximas conexões
        Servidor oFalha = new Servidor(IPRecv.fmtHeader.fmtIntel, 4);
        // This handler runs after the recording one attached in the constructor, so both
        // connections are recorded even though the first call throws, and the exception text goes
        // to OnError.
        oFalha.oSocket.OnConnected += (s, i) => { if (i == 0) throw new Exception("falha no OnConnected"); };
        Cliente oPrimeiro = new Cliente(IPRecv.fmtHeader.fmtIntel, 4);
        Cliente oSegundo = new Cliente(IPRecv.fmtHeader.fmtIntel, 4);
        oPrimeiro.Conecta(oFalha.iPorta);
        oSegundo.Conecta(oFalha.iPorta);
        Espera(() => oFalha.oConectados.Count == 2);
        Assert.Equal("falha no OnConnected", oFalha.oErros.Single());
        oPrimeiro.oSocket.CloseConnection();
        oSegundo.oSocket.CloseConnection();
        oFalha.oSocket.StopListening();

        // Com a fila do servidor cheia a conexão fica pendente: sem porta remota e sem desconexão
        Socket oFila = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        oFila.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        // With a backlog of 0 and oNaFila never accepted, the next connection may stay pending.
        oFila.Listen(0);
        int iPortaFila = ((IPEndPoint)oFila.LocalEndPoint).Port;
        TcpClient oNaFila = new TcpClient("127.0.0.1", iPortaFila);
        Cliente oPendente = new Cliente(IPRecv.fmtHeader.fmtIntel, 4);
        Assert.True(oPendente.oSocket.StartConnecting("127.0.0.1", iPortaFila));
        int iPortaRemota = oPendente.oSocket.RemotePort();
        Assert.Empty(oPendente.oDesconexoes);
        // The test passes either way: the connect is still pending, or the OS accepted it and the
        // remote port is reported.
        Assert.True(oPendente.oSocket.Connecting() || iPortaRemota == iPortaFila);
        oPendente.oSocket.StopConnecting();
        oNaFila.Close();
        oFila.Close();
    }

    [Fact]
    public void Envia_As_Ultimas_Linhas_Do_Arquivo_De_Monitoracao()
    {
        string sArquivo = Path.GetTempFileName();
        // CRLF line ends in Windows-1252, so "ç" counts as one byte.
        File.WriteAllText(sArquivo, "linha um\r\nlinha dois ç\r\nlinha três\r\n", oEncoding);

        Servidor oServidor = new Servidor(IPRecv.fmtHeader.fmtIntel, 2);
        oServidor.oSocket.Arquivo_Monitoracao = sArquivo;
        // maxBytesToRead equals the byte count of the last two lines, so only those are read from
        // the end of the file.
        oServidor.oSocket.maxBytesToRead = oEncoding.GetByteCount("linha dois ç\r\nlinha três\r\n");
        Cliente oCliente = new Cliente(IPRecv.fmtHeader.fmtIntel, 2);
        oCliente.Conecta(oServidor.iPorta);
        Espera(() => oServidor.oConectados.Count == 1);

        oServidor.oSocket.Envia_Ultimas_Mensagens(0);
        Espera(() => oCliente.oRecebidos.Count == 2);
        // Each line is expected as its own message, with the CR dropped and the LF kept.
        Assert.Equal(new[] { "linha dois ç\n", "linha três\n" }, oCliente.oRecebidos.ToArray());

        oCliente.oSocket.CloseConnection();
        oServidor.oSocket.StopListening();
        File.Delete(sArquivo);
    }
}
