/*
 * Runs a multi-client TCP server that frames outgoing data with a length header and rebuilds
 * incoming messages per client before raising events. StartListening binds a listening socket and
 * arms BeginAccept. Each accepted socket gets a slot in Clientes through AddClient, fires
 * OnConnected and starts a receive chain. In that chain OnClientDataReceived feeds bytes to the
 * slot's own IPRecv, raises OnDataReceived once per complete header-stripped message and re-arms
 * the next receive. The slot index is the socketIndex seen by callers and events; freed slots
 * become null and are reused, never shifted. Most failures go through TratamentoDeErros, which
 * turns a closed socket into a slot release plus OnDisconnected, and anything else into OnError.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections;

namespace GalleTra
{
    /// <summary>
    /// Servidor TCP multithreaded (1 thread por conexão cliente).*
    ///
    /// * bom simplesmente para entender.
    /// * ruim se as conexões cliente duram muito tempo (profissionalmente o servidor teria threads em pool)
    ///
    /// Este componente soluciona o problema de tamanho de buffer de chegada utilizando a Classe IPRecv, que foi testada.
    /// Este componente remove o Header que fica no começo da mensagem completa mandada para o usuário da Interface.
    ///
    /// O Programa Cliente que se conectar a este servidor TCP deverá implementar o formato da mensagem, de
    /// acordo com os formatos suportados nesta classe.
    ///
    /// </summary>
    public class ServidorSocket
    {
        private string sArquivo_Monitoracao = null;
        private int inumBytesToRead = 512;
        /// <summary>
        /// Size of the tail of the monitoring file sent by Envia_Ultimas_Mensagens; set through
        /// maxBytesToRead.
        /// </summary>
        private int imaxBytesToRead = 1024;


        /// <summary>
        /// State for one pending BeginReceive: the socket it belongs to and a fresh 102400-byte
        /// buffer, handed to OnClientDataReceived through AsyncState.
        /// </summary>
        private class SocketPacket
        {
            public SocketPacket(System.Net.Sockets.Socket Soc)
            {
                currentSocket = Soc;
            }
            public System.Net.Sockets.Socket currentSocket;
            public byte[] dataBuffer = new byte[102400];
        }

        /// <summary>
        /// One occupied slot of Clientes: the client socket and the IPRecv that reassembles that
        /// client's stream, so partial messages from different clients never mix.
        /// </summary>
        private struct TABELA_CLIENTES
        {
            public System.Net.Sockets.Socket Soc;
            public IPRecv iprecv;
        }

        /* Variáveis globais da classe */
        private Socket mainSocket = null;

        /// <summary>
        /// Guards AddClient and RemoveClient so that slot reuse and qtdClientsConectados stay
        /// consistent when accept and receive callbacks run on different threads.
        /// </summary>
        private Object oCriticalSection = new Object();

        // ArrayList com o método Synchronized para programação multi-thread
        private ArrayList Clientes = ArrayList.Synchronized(new ArrayList());
        /// <summary>
        /// Number of non-null slots in Clientes; when it is lower than Clientes.Count at least one
        /// null slot exists and AddClient reuses it.
        /// </summary>
        private int qtdClientsConectados = 0;

        private int varListeningPort = 0;

        private bool varListening = false;

        /// <summary>
        /// Header format and size are used both for the IPRecv created per client and for framing
        /// every outgoing message in SendData.
        /// </summary>
        private IPRecv.fmtHeader tipoHeader = IPRecv.fmtHeader.fmtIntel;

        private int tamanhoHeader = 2;

        // Padrão Setea TamanhoMaximoMensagem com 102400
        private uint tamanhoMaximoMensagem = 102400;
        /* Fim Variáveis globais da classe */

        /* Métodos Públicos */
        // Evento OnConnected
        public delegate void ConnectionHandler(ServidorSocket IPServ, int socketIndex);
        public event ConnectionHandler OnConnected;

        // Evento OnDisconnected
        public delegate void DisconnectionHandler(ServidorSocket IPServ, int socketIndex, int errorCode, string errorMsg);
        public event DisconnectionHandler OnDisconnected;

        // Evento OnDataReceived
        public delegate void DataReceivedHandler(ServidorSocket IPServ, int socketIndex, byte[] Dados);
        public event DataReceivedHandler OnDataReceived;

        // Evento OnError
        public delegate void ErrorHandler(ServidorSocket IPServ, int socketIndex, int errorCode, string errorMessage);
        public event ErrorHandler OnError;

        // Tipo de Header de Mensagem, por padrão será utilizado o formato Intel de 2 bytes
        public IPRecv.fmtHeader TipoHeader
        {
            get { return tipoHeader; }
            set { tipoHeader = value; }
        }

        // Tamanho em Bytes do Header
        public int TamanhoHeader
        {
            get { return tamanhoHeader; }
            // Only 0, 2 or 4 are accepted; any other value leaves the size unchanged without
            // error. A change reaches only the IPRecv of later connections, but SendData uses it
            // at once for every client.
            set { if ((value == 0) || (value == 2) || (value == 4)) tamanhoHeader = value; }
        }

        // Tamanho máximo da Mensagem (se 0 então não leva em consideração este parametro)
        public uint TamanhoMaximoMensagem
        {
            get { return tamanhoMaximoMensagem; }
            // Copied into each client's IPRecv when it connects; frames whose header announces
            // more bytes than this are dropped there.
            set { tamanhoMaximoMensagem = value; }
        }

        /// <summary>
        /// Arquivo de Monitoracao
        /// </summary>
        public string Arquivo_Monitoracao 
        {
            get { return sArquivo_Monitoracao; }
            set { sArquivo_Monitoracao = value; }
        }

        public int numBytesToRead
        {
            set
            {
                inumBytesToRead = value;
            }
        }
        public int maxBytesToRead
        {
            set
            {
                imaxBytesToRead = value;
            }
        }
        /* Fim Métodos Públicos */
        /* Métodos Privados */
        private void TratamentoDeErros(string nomeFuncao, System.Net.Sockets.Socket Soc, string msgErro, int errorCode)
        {
            // Winsock codes above 0 have their text produced by WSAError.StrWinsockError, given
            // the original message.
            if (errorCode > 0)
                msgErro = WSAError.StrWinsockError(errorCode, msgErro);

            // Carrega os erros
            int socketIndex = (Soc != null) ? GetSocketIndex(Soc) : -1;
            // A socket that is still registered but no longer Connected is treated as a
            // disconnect, and in that case the message is not also reported through OnError.
            bool conexaoFechada = (Soc != null) ? !(Soc.Connected) : false;
            bool disconnIdValido = socketIndex >= 0 && conexaoFechada;
            bool existeErro = (msgErro.Length > 0) && !disconnIdValido;

            // Tratando Disconnectar
            if (disconnIdValido)
            {
                // The slot is freed before OnDisconnected fires, so handlers see the index already
                // released; a plain close with no code and no message is reported as "OK".
                RemoveClient(Soc);
                Soc = null;
                if (errorCode == 0 && msgErro == String.Empty)
                    msgErro = "OK";
                if (OnDisconnected != null)
                    OnDisconnected(this, socketIndex, errorCode, msgErro);
            }

            // Tratando erro
            if (existeErro)
            {
                // Errors with no socket, such as listening or broadcast paths, arrive with
                // socketIndex -1; an empty message raises nothing.
                if (OnError != null)
                    OnError(this, socketIndex, errorCode, msgErro);
            }
        }

        /// <summary>
        /// Linear scan of the slots; passing null finds the first free slot, which AddClient uses.
        /// Returns -1 when nothing matches.
        /// </summary>
        private int GetSocketIndex(Socket Soc)
        {   // Tem esta uma maneira bruta de fazer, o índice tá estático
            for (int i = 0; i < Clientes.Count; i++)
            {
                //  null == Disconnectar os clientes
                if (Soc == null && Clientes[i] == null)
                {
                    return i;
                }
                // Lido uma vez só: RemoveClient pode anular a posição em outra thread
                object oCliente = Clientes[i];
                if (oCliente != null)
                {
                    if (Soc == ((TABELA_CLIENTES)oCliente).Soc)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private Socket GetClient(int socketIndex)
        {
            // Returns null for an index out of range, a freed slot or a slot without a socket, so
            // callers need only one null check.
            if (((socketIndex < 0) || (socketIndex >= Clientes.Count)))
            {
                return null; // Ninguem com Este socketIndex
            }

            // Não tem ninguem conectado
            if (Clientes[socketIndex] == null)
                return null;

            Socket Soc = ((TABELA_CLIENTES)Clientes[socketIndex]).Soc;
            if (Soc == null)
            {
                return null; // O Socket foi matado
            }
            else
            {
                return Soc;
            }
        }

        private int AddClient(Socket Soc)
        {
            // Prepara
            TABELA_CLIENTES StruSoc = new TABELA_CLIENTES();
            StruSoc.Soc = Soc;
            // With no header format the IPRecv gets a header size of 0, so each received chunk
            // passes through as one message.
            StruSoc.iprecv = new IPRecv(TipoHeader == IPRecv.fmtHeader.fmtNenhum ? 0 : TamanhoHeader, TipoHeader, TamanhoMaximoMensagem);
            int socketIndex;
            // Example: with slots [A, null, C] the count of 2 differs from Clientes.Count 3, so
            // GetSocketIndex(null) returns 1 and the new client takes index 1. Otherwise
            // ArrayList.Add appends and returns the new index.
            lock (oCriticalSection)
            {
                // Pode ser substituído pelo if ((Clientes.Count - QtdClientsConectados) > 0)
                if (qtdClientsConectados != Clientes.Count)
                {
                    // Tem algum cara que se desconectou com erro
                    socketIndex = GetSocketIndex(null);
                    // Tem algum cara que se desconectou com erro
                    if (socketIndex >= 0)
                    {
                        Clientes[socketIndex] = StruSoc;
                        qtdClientsConectados++;
                        return socketIndex;
                    }
                }
                // Adiciona no final mesmo
                socketIndex = Clientes.Add(StruSoc);
                qtdClientsConectados++;
                return socketIndex;
            }
        }

        /// <summary>
        /// Clears the IPRecv's pending bytes and nulls the slot instead of removing it, keeping
        /// every other client's index unchanged.
        /// </summary>
        private void RemoveClient(Socket Soc)
        {
            lock (oCriticalSection)
            {
                int socketIndex = GetSocketIndex(Soc);
                if (socketIndex >= 0)
                {
                    TABELA_CLIENTES StruSoc = (TABELA_CLIENTES)Clientes[socketIndex];
                    StruSoc.iprecv.Clear();
                    Clientes[socketIndex] = null;
                    qtdClientsConectados--;
                }
            }
        }
        /// <summary>
        /// Each call arms one receive with its own SocketPacket. OnClientDataReceived calls this
        /// again only after processing, so one client's receive callbacks do not overlap.
        /// </summary>
        private void HabilitarRecepcaoDados(Socket Soc)
        {
            try
            {
                // Inicia a recepção de dados: inicializa o buffer que vai guardar os dados recebidos
                // E dispara BeginReceive daí aguarda eventos de recebimento de dados
                SocketPacket socketPacket = new SocketPacket(Soc);
                Soc.BeginReceive(socketPacket.dataBuffer, 0, socketPacket.dataBuffer.Length, SocketFlags.None, OnClientDataReceived, socketPacket);
            }
            catch (System.ObjectDisposedException)
            {
                // Passing the socket lets TratamentoDeErros free the slot if the connection is
                // already closed.
                TratamentoDeErros("HabilitarRecepcaoDados", Soc, String.Empty, 0);
            }
            catch (SocketException ex)
            {
                // With the socket passed, a connection that has dropped is reported as a
                // disconnect and its slot is freed.
                TratamentoDeErros("HabilitarRecepcaoDados", Soc, ex.Message, ex.ErrorCode);
            }
            catch (Exception ex)
            {
                TratamentoDeErros("HabilitarRecepcaoDados", Soc, ex.Message, 0);
            }
        }
        /* Fim Métodos Privados */
        /* Métodos Públicos */
        public bool StartListening(int Porta)
        {
            // A second start is rejected with OnError at index -1 instead of replacing mainSocket.
            if (varListening)
            {
                if (OnError != null)
                    OnError(this, -1, 0, "Erro em StartListening: Socket já está em Listening");
                return false;
            }

            // Cria Sockets para recepção de dados
            try
            {
                // Listens on every IPv4 interface with a backlog of 500; the listening flag and
                // port are set only after Bind, Listen and the first BeginAccept succeed.
                IPEndPoint ipLocal = new IPEndPoint(IPAddress.Any, Porta);
                mainSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                mainSocket.Bind(ipLocal);
                mainSocket.Listen(500);
                mainSocket.BeginAccept(OnClientConnect, null);
                varListeningPort = Porta;
                varListening = true;
                return true;
            }
            catch (System.ObjectDisposedException)
            {
                TratamentoDeErros("StartListening", null, String.Empty, 0);
                return false;
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("StartListening", null, ex.Message, ex.ErrorCode);
                return false;
            }
            catch (Exception ex)
            {
                TratamentoDeErros("StartListening", null, ex.Message, 0);
                return false;
            }
        }

        /// <summary>
        /// varListening is cleared before Close so that, when the pending accept fails,
        /// Aceita_Nova_Conexao does not arm a new BeginAccept. Connected clients stay open.
        /// </summary>
        public void StopListening()
        {
            if (!varListening)
            {
                return;
            }
            varListeningPort = 0;
            varListening = false;
            mainSocket.Close();
        }

        /// <summary>
        /// Only closes the socket; the slot is released later, when the pending receive for it
        /// fails and TratamentoDeErros sees it is no longer Connected.
        /// </summary>
        public bool CloseConnection(int socketIndex)
        {
            Socket Soc = GetClient(socketIndex);
            if (Soc == null)
                return false;

            Soc.Close();
            return true;
        }

        public void CloseAllConnections()
        {
            if (qtdClientsConectados == 0)
                return;

            for (int i = 0; i < Clientes.Count; i++) 
            {
                if (Clientes[i] != null)
                    CloseConnection(i);
            }
        }

        /// <summary>
        /// Sends the last imaxBytesToRead bytes of the monitoring file to one client, line by line.
        /// It returns without notice when there is no file name, no client is connected, or the
        /// file cannot be opened exclusively.
        /// </summary>
        public void Envia_Ultimas_Mensagens(int socketIndex)
        {
            if (qtdClientsConectados == 0)
                return;

            if (sArquivo_Monitoracao == null)
                return;

            FileStream oFileStream;
            try { oFileStream =  new FileStream(sArquivo_Monitoracao, FileMode.Open, FileAccess.Read, FileShare.None); }
            catch { return; }

            StreamReader oStreamReader;
            try { oStreamReader = new StreamReader(oFileStream, System.Text.Encoding.GetEncoding(Funcoes.sEncoding_Padrao[0])); }
            catch { return; }

            try
            {
                // Start offset is max(length, max) - max: a 5000-byte file with max 1024 starts at
                // 3976, a 600-byte file at 0. The first line read may therefore begin mid-line.
                oStreamReader.BaseStream.Seek(Math.Max((int)oFileStream.Length, imaxBytesToRead) - imaxBytesToRead, SeekOrigin.Begin); 

                while (oStreamReader.Peek() > -1)
                {
                    string s = oStreamReader.ReadLine();
                    // Each line, with "\n" restored, goes out as its own framed message through
                    // SendData.
                    SendData(socketIndex, System.Text.Encoding.GetEncoding(Funcoes.sEncoding_Padrao[0]).GetBytes(s+"\n"));
                }
            }
            catch (Exception ex)
            {
                // Errors here carry no socket, so they reach OnError with index -1, and the
                // streams are still closed below.
                TratamentoDeErros("Envia_Ultimas_Mensagens", null, ex.Message, 0);
            }

            oStreamReader.Close();
            oStreamReader.Dispose();
            oFileStream.Close();
            oFileStream.Dispose();

        }

        /// <summary>
        /// Returns the lowest index whose remote address text equals sIP, or -1.
        /// </summary>
        public int Retorna_Indice_Socket(string sIP)
        {
            if (qtdClientsConectados == 0)
                return -1;

            try
            {                    
                for (int i = 0; i < Clientes.Count; i++)
                {
                    if (RemoteAddress(i) == sIP)
                        return i;
                }
            }
            catch (Exception ex)
            {
                TratamentoDeErros("Retorna_Indice_Socket", null, ex.Message, 0);
            }
            return -1;
        }

        public System.Collections.Generic.List<string> Retorna_IPs_Conectados() 
        {
            System.Collections.Generic.List<string> strAdressesRetornavel = new System.Collections.Generic.List<string>();

            if (qtdClientsConectados == 0)
                return strAdressesRetornavel;                   

            try
            {                    
                // Every slot is listed, freed ones included, so the index in the text matches
                // socketIndex.
                for (int i = 0; i < Clientes.Count; i++)
                    strAdressesRetornavel.Add("Index="+i+" IP="+ RemoteAddress(i));
            }
            catch (Exception ex)
            {
                TratamentoDeErros("Retorna_IPs_Conectados", null, ex.Message, 0);
            }
            return strAdressesRetornavel;                   
        }

        public void Envia_Mensagens(byte[] Dados)
        {
            // Não tem ninguem ligado
            if (qtdClientsConectados == 0)
                return;

            try
            {
                // Each occupied slot receives its own framed copy; an exception escaping SendData
                // stops the loop, leaving later slots unsent, and is reported through OnError.
                for (int i = 0; i < Clientes.Count; i++)
                    if (Clientes[i] != null)
                        SendData(i, Dados);
            }
            catch (System.Exception ex)
            {
                TratamentoDeErros("Envia_Mensagens", null, ex.Message, 0);
            }
        }

        public void Envia_Mensagens(byte[] Dados, int socketIndex)
        {
            // Não tem ninguem ligado
            if (qtdClientsConectados == 0)
                return;
            // socketIndex -1 broadcasts to every occupied slot; any other index is sent only if it
            // is in range and occupied.
            try
            {
                // Envio para todas as conexões
                if (socketIndex == -1)
                {
                    for (int i = 0; i < Clientes.Count; i++)
                        if (Clientes[i] != null)
                            SendData(i, Dados);
                }
                else if (Clientes.Count > socketIndex && Clientes[socketIndex] != null)
                {
                    // Envio apenas para uma conexão
                    SendData(socketIndex, Dados);
                }
            }
            catch (System.Exception ex)
            {
                TratamentoDeErros("Envia_Mensagens", null, ex.Message, 0);
            }
        }
        
        /// <summary>
        /// Prefixes the payload with a length header built by IPRecv.FormataHeaderTx from the
        /// current TipoHeader and TamanhoHeader.
        /// </summary>
        public bool SendData(int socketIndex, byte[] Dados)
        {
            Socket Soc = GetClient(socketIndex);
            if (Soc == null)
                return false;

            // Empty payloads are refused with OnError and nothing is sent.
            if (Dados.Length == 0)
            {
                if (OnError != null)
                    OnError(this, socketIndex, 0, "Erro em SendData: Buffer de dados de tamanho 0");
                return false;
            }

            // A socket found closed here is routed to TratamentoDeErros, which frees its slot and
            // raises OnDisconnected.
            if (!Soc.Connected)
            {
                TratamentoDeErros("SendData", Soc, string.Empty, 0);
                return false;
            }

            try
            {
                byte[] bufHeader = IPRecv.FormataHeaderTx((uint)Dados.Length, TipoHeader, TamanhoHeader);
                // Example: 300 payload bytes with fmtIntel and a 2-byte header give 0x2C 0x01
                // followed by the payload, 302 bytes in all; with fmtNenhum the header is empty.
                byte[] buffer = new byte[bufHeader.Length + Dados.Length];

                Array.Copy(bufHeader, 0, buffer, 0, bufHeader.Length);
                Array.Copy(Dados, 0, buffer, bufHeader.Length, Dados.Length);

                // True only when Send reports the whole frame written.
                return Soc.Send(buffer) == buffer.Length;
            }
            catch (System.ObjectDisposedException)
            {
                TratamentoDeErros("SendData", Soc, string.Empty, 0);
                return false;
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("SendData", Soc, ex.Message, ex.ErrorCode);
                return false;
            }
            catch (Exception ex)
            {
                TratamentoDeErros("SendData", Soc, ex.Message, 0);
                return false;
            }
        }

        public bool ConnectionConnected(int socketIndex)
        {
            Socket Soc = GetClient(socketIndex);
            if (Soc == null)
                return false;

            return Soc.Connected;
        }

        public bool ListeningActive()
        {
            return varListening;
        }

        public int ListeningActivePort()
        {
            return varListeningPort;
        }

        public string RemoteAddress(int socketIndex)
        {
            Socket Soc = GetClient(socketIndex);
            if (Soc == null)
                return string.Empty;

            try
            {
                return ((IPEndPoint)Soc.RemoteEndPoint).Address.ToString();
            }
            catch (System.ObjectDisposedException)
            {
                TratamentoDeErros("RemoteAddress", Soc, string.Empty, 0);
                return string.Empty;
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("RemoteAddress", Soc, ex.Message, ex.ErrorCode);
                return string.Empty;
            }
            catch (Exception ex)
            {
                TratamentoDeErros("RemoteAddress", Soc, ex.Message, 0);
                return string.Empty;
            }
        }

        public string RemoteHost(int socketIndex)
        {
            Socket Soc = GetClient(socketIndex);
            if (Soc == null)
                return string.Empty;

            try
            {
                // Reverse DNS lookup on the remote address that blocks the caller; a lookup
                // failure on a live connection ends up as OnError.
                return Dns.GetHostEntry(((IPEndPoint)Soc.RemoteEndPoint).Address.ToString()).HostName;
            }
            catch (System.ObjectDisposedException)
            {
                TratamentoDeErros("RemoteHost", Soc, string.Empty, 0);
                return string.Empty;
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("RemoteHost", Soc, ex.Message, ex.ErrorCode);
                return string.Empty;
            }
            catch (Exception ex)
            {
                TratamentoDeErros("RemoteHost", Soc, ex.Message, 0);
                return string.Empty;
            }
        }
        /* Fim Métodos Públicos */
        /* Métodos de Eventos Complementares */
        private void OnClientConnect(IAsyncResult asyn)
        {
            Socket Soc = null;
            try
            {
                // OnConnected fires before the first receive is armed, and a new BeginAccept is
                // armed only after both.
                Soc = mainSocket.EndAccept(asyn);

                int socketIndex = AddClient(Soc);
                if (OnConnected != null)
                    OnConnected(this, socketIndex);

                HabilitarRecepcaoDados(Soc);

                // Inicia nova espera de conexões
                mainSocket.BeginAccept(OnClientConnect, null);
            }
            catch (System.ObjectDisposedException)
            {
                // An ObjectDisposedException does not re-arm the accept; the other failures call
                // Aceita_Nova_Conexao so that one bad accept does not stop the server.
                TratamentoDeErros("OnClientConnect", Soc, String.Empty, 0);
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("OnClientConnect", Soc, ex.Message, ex.ErrorCode);
                Aceita_Nova_Conexao();
            }
            catch (Exception ex)
            {
                TratamentoDeErros("OnClientConnect", Soc, ex.Message, 0);
                Aceita_Nova_Conexao();
            }
        }

        /// <summary>
        /// Depois de um erro com um cliente, segue aceitando conexões enquanto estiver em Listening.
        /// </summary>
        private void Aceita_Nova_Conexao()
        {
            try
            {
                if (varListening)
                    mainSocket.BeginAccept(OnClientConnect, null);
            }
            catch (System.ObjectDisposedException)
            {
                // StopListening fechou o socket
            }
            catch (Exception ex)
            {
                TratamentoDeErros("OnClientConnect", null, ex.Message, 0);
            }
        }

        private void OnClientDataReceived(IAsyncResult asyn)
        {
            // socketIndex is looked up before EndReceive, so events use the index this socket held
            // when the data arrived.
            SocketPacket theSockPkt = (SocketPacket)asyn.AsyncState;
            System.Net.Sockets.Socket Soc = theSockPkt.currentSocket;

            int socketIndex = GetSocketIndex(Soc);

            try
            {
                // Pega o número de bytes e chama os eventos para processamento
                int iRx = Soc.EndReceive(asyn);

                // Zero bytes means the peer closed its side: the socket is closed,
                // TratamentoDeErros frees the slot and raises OnDisconnected with "OK", and no new
                // receive is armed.
                if (iRx < 1)
                {
                    Soc.Close();
                    TratamentoDeErros("OnClientDataReceived", Soc, string.Empty, 0);
                    return;
                }

                // Without an OnDataReceived subscriber the bytes are dropped without reaching
                // IPRecv, but receiving continues.
                if (OnDataReceived != null)
                {
                    byte[] Dados = new byte[iRx];
                    // Only the first iRx bytes of the 102400-byte buffer hold data.
                    Array.Copy(theSockPkt.dataBuffer, Dados, iRx);

                    int sckIndex = GetSocketIndex(Soc);
                    // If the slot was freed in the meantime, the data is dropped and receiving
                    // stops for this socket.
                    if (sckIndex < 0)
                    {
                        return;
                    }

                    // TABELA_CLIENTES is a struct copy, but iprecv is a reference, so Insere
                    // updates the slot's own reassembler.
                    TABELA_CLIENTES StruSoc = (TABELA_CLIENTES)Clientes[sckIndex];
                    StruSoc.iprecv.Insere(Dados);

                    // One chunk may complete several messages or none; each complete one is
                    // delivered in arrival order, without its header, on this callback thread.
                    while (StruSoc.iprecv.TemMensagemCompleta())
                    {
                        byte[] Mensagem = StruSoc.iprecv.GetMensagemCompletaSemHeader();
                        OnDataReceived(this, socketIndex, Mensagem);
                    }
                }

                // Inicia de novo a recepção de dados
                HabilitarRecepcaoDados(Soc);
            }
            catch (System.ObjectDisposedException)
            {
                // Failures after Close or on a reset connection land here; TratamentoDeErros
                // chooses between disconnect and error from Soc.Connected.
                TratamentoDeErros("OnClientDataReceived", Soc, String.Empty, 0);
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("OnClientDataReceived", Soc, ex.Message, ex.ErrorCode);
            }
            catch (Exception ex)
            {
                TratamentoDeErros("OnClientDataReceived", Soc, ex.Message, 0);
            }
        }
        /* Fim Métodos de Eventos Complementares */
    }
}
