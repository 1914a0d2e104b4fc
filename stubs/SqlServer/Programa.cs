// Stand-in de SQL Server (não é o SQL Server), usado para rodar a biblioteca DB aqui.
// Escuta só em 127.0.0.1, na porta dada na linha de comando; cada conexão é atendida numa thread
// e todas usam o mesmo banco SQLite em memória, que vive enquanto o programa roda.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Programa
    {
        public static int Main(string[] args)
        {
            int iPorta;
            if (args.Length < 1 || !int.TryParse(args[0], out iPorta))
            {
                Console.Error.WriteLine("uso: SqlServer PORTA");
                return 1;
            }

            string sBanco = "Data Source=sqlserver_standin_" + Environment.ProcessId + ";Mode=Memory;Cache=Shared";
            // Mantém o banco em memória vivo entre as conexões
            SqliteConnection oGuarda = new SqliteConnection(sBanco);
            oGuarda.Open();

            TcpListener oListener = new TcpListener(IPAddress.Loopback, iPorta);
            oListener.Start();
            Console.WriteLine("SqlServer stand-in em 127.0.0.1," + iPorta);

            while (true)
            {
                TcpClient oCliente = oListener.AcceptTcpClient();
                Thread oThread = new Thread(() => new Sessao(oCliente, sBanco).Atende());
                oThread.IsBackground = true;
                oThread.Start();
            }
        }
    }
}
