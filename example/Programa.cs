/*
 * Runs three separate demonstrations in order, all from Main. First it opens the database
 * connection chosen from the INI connections, creates and fills CLIENTE, and reads it back. Then
 * it starts a local server and client on the INI port and sends one message. Last it checks each
 * command-line argument as a CPF or CNPJ. Only a failed connection stops early, with exit code 1;
 * otherwise Main returns 0 whatever else failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DB;
using GalleTra;

namespace Exemplo
{
    /// <summary>
    /// Exemplo de uso de DB e GalleTra: conexão lida do example.ini, tabela criada e lida, uma
    /// mensagem por socket e os CPFs/CNPJs da linha de comando validados e formatados.
    /// </summary>
    public static class Programa
    {
        public static int Main(string[] args)
        {
            // Set first because ToString("N2") in the balance output uses the current culture, so
            // amounts follow the culture from Funcoes.Culture_ptBR.
            Thread.CurrentThread.CurrentCulture = Funcoes.Culture_ptBR();
            string sMensagem = string.Empty;
            Funcoes oFuncoes = new Funcoes();
            IniReader oIni = new IniReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example.ini"));

            // Banco de dados
            List<ConexaoBD> oConexoes = new List<ConexaoBD>();
            oFuncoes.Monta_Conexoes_Ini(oIni.ReadInteger("EXEMPLO", "CONEXOES"), oIni, oConexoes);
            ConexaoBD oConexaoBD = oFuncoes.BuscaConexaoBD(oConexoes);
            // The check below relies on sMensagem still being empty here, since any text in it is
            // read as a connection error.
            oConexaoBD.Open(ref sMensagem);
            if (sMensagem != string.Empty)
            {
                Console.WriteLine("Erro ao conectar em " + oConexaoBD.Servidor + ": " + sMensagem);
                return 1;
            }
            Console.WriteLine("Conectado a " + oConexaoBD.Nome + " (" + oConexaoBD.Database + ")");

            string[] aComandos =
            {
                "CREATE TABLE CLIENTE (ID INT, NOME VARCHAR(50), SALDO FLOAT)",
                "INSERT INTO CLIENTE (ID, NOME, SALDO) VALUES (1, 'Ana Souza', 1500.75)",
                "INSERT INTO CLIENTE (ID, NOME, SALDO) VALUES (2, 'Bruno Lima', 42.5)"
            };
            // A failing command is printed and the loop moves on, so if CREATE fails because
            // CLIENTE already exists, the INSERTs are still tried.
            foreach (string sSql in aComandos)
            {
                CommandBD oComando = new CommandBD(sSql, oConexaoBD);
                if (oConexaoBD.Existe_Erro(oComando.ExecuteNonQuery(ref sMensagem)))
                    Console.WriteLine("Erro: " + sMensagem);
                oComando.Dispose();
            }

            CommandBD oConsulta = new CommandBD("SELECT ID, NOME, SALDO FROM CLIENTE ORDER BY ID", oConexaoBD);
            BeltaroDataReader oLeitor = oConsulta.ExecuteReader(ref sMensagem);
            // A null reader means the query failed, and sMensagem holds the reason.
            if (oLeitor == null)
                Console.WriteLine("Erro: " + sMensagem);
            else
            {
                while (oLeitor.Read())
                    Console.WriteLine("  Cliente " + oLeitor.GetInteger("ID") + ": " + oLeitor.GetString("NOME") + ", saldo " + oLeitor.GetDouble("SALDO").ToString("N2"));
                oLeitor.Close();
            }
            oConsulta.Dispose();
            oFuncoes.ListFree(oConexoes);

            // Socket: servidor e cliente na porta do INI
            Encoding oEncoding = Encoding.GetEncoding(Funcoes.sEncoding_Padrao[0]);
            int iPorta = oIni.ReadInteger("EXEMPLO", "PORTA_SOCKET");
            // The event handlers set these and Main waits on each with a 5-second limit, so a
            // connection or message that never comes delays the run but does not hang it.
            ManualResetEvent oConectado = new ManualResetEvent(false);
            ManualResetEvent oRecebido = new ManualResetEvent(false);

            ServidorSocket oServidor = new ServidorSocket();
            oServidor.TamanhoHeader = 4;
            oServidor.OnDataReceived += (s, iIndice, aDados) =>
            {
                Console.WriteLine("Servidor recebeu do cliente " + iIndice + ": " + oEncoding.GetString(aDados));
                oRecebido.Set();
            };
            oServidor.OnError += (s, iIndice, iCodigo, sErro) => Console.WriteLine("Erro no servidor: " + sErro);

            ClienteSocket oCliente = new ClienteSocket();
            oCliente.TamanhoHeader = 4;
            oCliente.OnConnected += c => oConectado.Set();
            oCliente.OnDisconnected += (c, iCodigo, sErro) => Console.WriteLine("Cliente desconectado: " + sErro);

            // && stops at the first failure: there is no connect attempt if listening fails, and
            // no send unless OnConnected fired within 5 seconds. The wait on oRecebido only caps
            // the time before closing.
            if (oServidor.StartListening(iPorta) && oCliente.StartConnecting("127.0.0.1", iPorta) && oConectado.WaitOne(5000))
            {
                oCliente.SendData(oEncoding.GetBytes("Olá, servidor!"));
                oRecebido.WaitOne(5000);
            }
            // Reached whether or not the exchange happened, so both ends are closed even after a
            // failed start.
            oCliente.CloseConnection();
            oServidor.StopListening();

            // CPF e CNPJ da linha de comando
            Cpf_Cnpj oCpf_Cnpj = new Cpf_Cnpj();
            foreach (string sDocumento in args)
            {
                // Every argument is tried as either kind. An invalid one is printed and does not
                // change the exit code.
                if (oCpf_Cnpj.CpfCnpjValidate(sDocumento))
                    Console.WriteLine(sDocumento + " -> " + oCpf_Cnpj.Formata_CNPJCPF(sDocumento));
                else
                    Console.WriteLine(sDocumento + " não é um CPF nem um CNPJ válido");
            }
            return 0;
        }
    }
}
