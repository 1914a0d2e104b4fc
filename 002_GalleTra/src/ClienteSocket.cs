/*
 * Runs a TCP client that connects asynchronously, sends each message with a length header built by
 * IPRecv.FormataHeaderTx, and rebuilds incoming messages through an IPRecv instance before raising
 * OnDataReceived. StartConnecting resolves the host, replaces the socket and calls BeginConnect.
 * OnClientConnect creates the IPRecv and starts a receive loop in which each OnClientDataReceived
 * posts the next BeginReceive. The varConnecting and varConnected flags are shared between caller
 * and callback threads, and TratamentoDeErros reads them to choose between OnDisconnected and
 * OnError. Header settings apply to sends at once but to receiving only at the next connect, when
 * IPRecv is built.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace GalleTra
{
    public class ClienteSocket
    {
        /// <summary>
        /// Each BeginReceive gets a new instance as its async state, so the callback reads the same
        /// buffer the socket filled.
        /// </summary>
        private class SocketPacket
        {
            public byte[] dataBuffer = new byte [100 * 1024];
        }

        public delegate void ConnectionHandler(ClienteSocket IPClient);
        public delegate void DisconnectionHandler(ClienteSocket IPClient, int errorCode, string errorMsg);
        public delegate void DataReceivedHandler(ClienteSocket IPClient, Byte[] Dados);
        public delegate void ErrorHandler(ClienteSocket IPClient, int errorCode, string errorMessage);

        public event ConnectionHandler OnConnected;
        public event DisconnectionHandler OnDisconnected;
        public event DataReceivedHandler OnDataReceived;
        public event ErrorHandler OnError;

        private object tag;
        private IPRecv iprecv;

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        private IPRecv.fmtHeader tipoHeader = IPRecv.fmtHeader.fmtIntel;
        private int tamanhoHeader = 4;
        /// <summary>
        /// These three settings are passed to IPRecv only in OnClientConnect.
        /// </summary>
        private UInt32 tamanhoMaximoMensagem = 100 * 1024;

        public IPRecv.fmtHeader TipoHeader
        {
            get { return tipoHeader; }
            set { tipoHeader = value; }
        }

        public int TamanhoHeader
        {
            get { return tamanhoHeader; }
            set { tamanhoHeader = value; }
        }

        public UInt32 TamanhoMaximoMensagem
        {
            get { return tamanhoMaximoMensagem; }
            set { tamanhoMaximoMensagem = value; }
        }

        /// <summary>
        /// Until StartConnecting replaces it, this socket only answers Connected checks.
        /// </summary>
        private Socket mySocket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        private bool varConnecting = false;
        /// <summary>
        /// varConnected stays true after a connection completes, so TratamentoDeErros can spot a
        /// drop: the flag is still true but the socket is no longer connected.
        /// </summary>
        private bool varConnected = false;

        /// <summary>
        /// Holds the name of the last method that reported through TratamentoDeErros.
        /// </summary>
        public string sFuncao = String.Empty;

        /// <summary>
        /// With a connect pending or a connection lost, it raises only OnDisconnected, and code 0
        /// with an empty message becomes "OK". For example, a peer close gives OnDisconnected(this,
        /// 0, "OK"). A non-empty message on a live link raises only OnError, and an empty message
        /// there raises nothing.
        /// </summary>
        private void TratamentoDeErros(string nomeFuncao, string msgErro, int errorCode)
        {
            sFuncao = nomeFuncao;

            // Zero means no socket error code; only SocketException paths pass a real code.
            if (errorCode > 0)
                msgErro = WSAError.StrWinsockError(errorCode, msgErro);

            // Se ainda estiver conectado, ainda está tratando de conectar
            // ou a conexão foi ativa em algum momento

            var conexaoInterrompida = varConnecting || (varConnected && !mySocket.Connected);

            // Existe algum erro a ser tratado ?
            var existeErro = (msgErro.Length > 0) && !conexaoInterrompida;

            if (conexaoInterrompida)
            {
                // Dropping the reassembly buffer discards any partial message; a new one is built
                // on the next successful connect. After an error on a live connection it is kept.
                iprecv = null;

                varConnected = false;
                varConnecting = false;

                if (errorCode == 0 && msgErro == String.Empty)
                    msgErro = "OK";

                if (OnDisconnected != null) OnDisconnected(this, errorCode, msgErro);
            }

            if (existeErro)
            {
                if (OnError != null) OnError(this, errorCode, msgErro);
            }
        }

        /// <summary>
        /// Posts a single receive; OnClientDataReceived calls this again after each chunk, which
        /// keeps the loop going.
        /// </summary>
        private void HabilitarRecepcaoDados()
        {
            try
            {
                SocketPacket theSocPkt = new SocketPacket();

                mySocket.BeginReceive(theSocPkt.dataBuffer, 0, theSocPkt.dataBuffer.Length, SocketFlags.None, OnClientDataReceived, theSocPkt);
            }
            catch (ObjectDisposedException)
            {
                TratamentoDeErros("HabilitarRecepcaoDados", String.Empty, 0);
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("HabilitarRecepcaoDados", ex.Message, ex.ErrorCode);
            }
            catch (Exception ex)
            {
                TratamentoDeErros("HabilitarRecepcaoDados", ex.Message, 0);
            }
        }

        /// <summary>
        /// A true result means only that the attempt started; the outcome arrives later as
        /// OnConnected, or as OnDisconnected if EndConnect fails.
        /// </summary>
        public bool StartConnecting(string remoteHost, int remotePort)
        {
            if (varConnecting)
            {
                if (OnError != null) OnError(this, 0, "Erro em StartConnecting: Já tem uma tentativa de conexão em andamento");
                return false;
            }

            if (mySocket.Connected)
            {
                if (OnError != null) OnError(this, 0, "Já está conectado");
                return false;
            }

            try
            {
                // The loop keeps the first IPv4 address because the socket is InterNetwork; if
                // there is none, ip stays empty.
                IPAddress[] ipAdress = Dns.GetHostAddresses(remoteHost);
                string ip = string.Empty;

                for (int i = 0; i < ipAdress.Length; i++)
                {
                    if (ipAdress[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip = ipAdress[i].ToString();
                        break;
                    }
                }

                // A fresh socket is required because a closed socket cannot be reconnected; the old
                // one, never connected or already finished, is closed first.
                mySocket.Close();
                mySocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Matches the 100 KiB SocketPacket buffer.
                mySocket.ReceiveBufferSize = 100 * 1024;
                mySocket.SendBufferSize = 100 * 1024;

                // The flag is set before BeginConnect, whose callback can run before it returns.
                varConnecting = true;
                varConnected = false;

                mySocket.BeginConnect(ip, remotePort, OnClientConnect, null);

                return true;
            }
            catch (ObjectDisposedException)
            {
                // If BeginConnect itself threw, varConnecting is already true, so the failure
                // arrives as OnDisconnected; if the DNS lookup threw, it arrives as OnError.
                TratamentoDeErros("StartConnecting", String.Empty, 0);
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("StartConnecting", ex.Message, ex.ErrorCode);
            }
            catch (Exception ex)
            {
                TratamentoDeErros("StartConnecting", ex.Message, 0);
            }

            return false;
        }

        /// <summary>
        /// Clears both flags before closing, so if the pending connect callback then fails with an
        /// empty message, TratamentoDeErros raises nothing.
        /// </summary>
        public void StopConnecting()
        {
            varConnected = false;

            if (!varConnecting) return;

            varConnecting = false;
            mySocket.Close();
        }

        /// <summary>
        /// The flags are cleared first, so the pending receive that fails after Close is not
        /// reported as a disconnect; a local close raises no event.
        /// </summary>
        public void CloseConnection()
        {
            varConnected = false;
            varConnecting = false;

            if (!mySocket.Connected) return;

            mySocket.Close();
        }

        /// <summary>
        /// Header and payload go out in one blocking Send. With a 4-byte header and a 10-byte
        /// payload, the buffer is 14 bytes and the header is built from the value 10.
        /// </summary>
        public bool SendData(byte[] Dados)
        {
            if (!mySocket.Connected)
            {
                if (OnError != null) OnError(this, 0, "Erro em SendData: Conexão não está estabelecida");
                return false;
            }

            if (Dados.Length == 0)
            {
                if (OnError != null) OnError(this, 0, "Erro em SendData: Buffer de dados de tamanho 0");
                return false;
            }

            try
            {
                byte[] header = IPRecv.FormataHeaderTx((UInt32) Dados.Length, TipoHeader, TamanhoHeader);
                var buffer = new byte[header.Length + Dados.Length];

                Array.Copy(header, 0, buffer, 0, header.Length);
                Array.Copy(Dados, 0, buffer, header.Length, Dados.Length);

                int iDadosEnviados = mySocket.Send(buffer);
                bool bRetornoSend = (iDadosEnviados == buffer.Length);

                // A short send goes through TratamentoDeErros, which raises OnError while the link
                // is still up.
                if (!bRetornoSend)
                    TratamentoDeErros("SendData", "Quantidade de Bytes enviados e recebidos não é válida. Enviados=" + buffer.Length.ToString() + " Recebidos=" + iDadosEnviados.ToString(), 0);

                return bRetornoSend;
            }
            catch (ObjectDisposedException)
            {
        		TratamentoDeErros("SendData", String.Empty, 0);
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("SendData", ex.Message, ex.ErrorCode);
            }
            catch (Exception ex)
            {
                TratamentoDeErros("SendData", ex.Message, 0);
            }

            return false;

        }

        public bool Connected()
        {
            return mySocket.Connected;
        }

        public bool Connecting()
        {
            return varConnecting;
        }

        /// <summary>
        /// Returns 0 when not connected or when the lookup fails.
        /// </summary>
        public int RemotePort()
        {
            // While a connect is pending there is no remote end point yet.
            if (!mySocket.Connected) return 0;

            try
            {
                return ((IPEndPoint)mySocket.RemoteEndPoint).Port;
            }
            catch (ObjectDisposedException)
            {
                TratamentoDeErros("RemoteAddress", String.Empty, 0);
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("RemoteAddress", ex.Message, ex.ErrorCode);
            }
            catch (Exception ex)
            {
                TratamentoDeErros("RemoteAddress", ex.Message, 0);
            }

            return 0;
        }

        public string RemoteAddress()
        {
            if (!mySocket.Connected) return String.Empty;

            try
            {
                return ((IPEndPoint)mySocket.RemoteEndPoint).Address.ToString();
            }
            catch (ObjectDisposedException)
            {
                TratamentoDeErros("RemoteAddress", String.Empty, 0);
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("RemoteAddress", ex.Message, ex.ErrorCode);
            }
            catch (Exception ex)
            {
                TratamentoDeErros("RemoteAddress", ex.Message, 0);
            }

            return String.Empty;
        }

        /// <summary>
        /// Does a blocking reverse DNS lookup on the remote IP and returns empty when not connected
        /// or when the lookup fails.
        /// </summary>
        public string RemoteHost()
        {
            string ip = RemoteAddress();

            if (ip.Length == 0) return String.Empty;

            try
            {
                IPHostEntry host = Dns.GetHostEntry(ip);

                return host.HostName;
            }
            catch (ObjectDisposedException)
            {
                TratamentoDeErros("RemoteHost", String.Empty, 0);
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("RemoteHost", ex.Message, ex.ErrorCode);
            }
            catch (Exception ex)
            {
                TratamentoDeErros("RemoteHost", ex.Message, 0);
            }

            return String.Empty;
        }

        /// <summary>
        /// Runs on a callback thread. EndConnect throws on failure while varConnecting is still
        /// true, so the socket error is reported as OnDisconnected. OnConnected fires before the
        /// first receive is posted.
        /// </summary>
        private void OnClientConnect(IAsyncResult asyn)
        {
            try
            {
                mySocket.EndConnect(asyn);
                
                varConnecting = false;
                varConnected = true;

                // For fmtNenhum, IPRecv is created with header size 0 whatever TamanhoHeader
                // holds.
                if (tipoHeader == IPRecv.fmtHeader.fmtNenhum)
                    iprecv = new IPRecv(0, TipoHeader, TamanhoMaximoMensagem);
                else
                    iprecv = new IPRecv(TamanhoHeader, TipoHeader, TamanhoMaximoMensagem);
               
                if (OnConnected != null) OnConnected(this);
                HabilitarRecepcaoDados();
            }
			catch (ObjectDisposedException)
			{
				TratamentoDeErros("OnClientConnect", String.Empty, 0);
			}
			catch (SocketException ex)
			{
				TratamentoDeErros("OnClientConnect", ex.Message, ex.ErrorCode);
			}
			catch (Exception ex)
			{
				TratamentoDeErros("OnClientConnect", ex.Message, 0);
			}
        }

        /// <summary>
        /// A chunk can complete none, one or several messages, so the loop drains every complete
        /// one. Partial bytes wait in iprecv for later chunks. Without an OnDataReceived
        /// subscriber, the bytes never reach iprecv, but the loop still continues.
        /// </summary>
        private void OnClientDataReceived(IAsyncResult asyn)
        {
            try
            {
                int iQtdRecebido = mySocket.EndReceive(asyn);

                // Zero bytes means the peer closed; closing first makes Connected false so
                // TratamentoDeErros reports the disconnect, and the receive loop ends.
                if (iQtdRecebido < 1)
                {
                    mySocket.Close();
                    TratamentoDeErros("OnClientDataReceived", String.Empty, 0);
                    return;
                }

                if (OnDataReceived != null)
                {
                    SocketPacket theSockId = (SocketPacket)asyn.AsyncState;

                    byte[] data = new byte[iQtdRecebido];
                    // Only the first iQtdRecebido bytes of the 100 KiB buffer are valid, hence the
                    // sized copy.
                    Array.Copy(theSockId.dataBuffer, data, iQtdRecebido);

                    iprecv.Insere(data);

                    while (iprecv.TemMensagemCompleta())
                    {
                        var mensagem = iprecv.GetMensagemCompletaSemHeader();

                        OnDataReceived(this, mensagem);
                    }
                }

                HabilitarRecepcaoDados();
            }
            catch (ObjectDisposedException)
            {
                TratamentoDeErros("OnClientDataReceived", String.Empty, 0);
            }
            catch (SocketException ex)
            {
                TratamentoDeErros("OnClientDataReceived", ex.Message, ex.ErrorCode);
            }
            catch (Exception ex)
            {
                TratamentoDeErros("OnClientDataReceived", ex.Message, 0);
            }
        }
    }
}
