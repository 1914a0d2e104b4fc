/*
 * Runs the stubs/SqlServer program under dotnet on a free loopback port, waits until it accepts
 * TCP connections and kills it on Dispose. ColecaoSqlServer shares a single instance across the
 * "SqlServer" collection, and other tests reuse Porta_Livre to pick their ports.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// Sobe stubs/SqlServer (o stand-in de SQL Server) numa porta livre de 127.0.0.1 e o derruba no fim.
/// </summary>
public class ServidorSql : IDisposable
{
    private Process oProcesso;
    public int iPorta;

    public string ConnectionString
    {
        get { return "Data Source=127.0.0.1," + iPorta + ";Initial Catalog=TESTE;User ID=sa;Password=x;Connect Timeout=5"; }
    }

    public ServidorSql()
    {
        iPorta = Porta_Livre();
        DirectoryInfo oSaida = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        // Walks four levels up from the test output directory and reuses the name of that
        // directory's parent to find the matching build.
        string sDll = Path.Combine(oSaida.Parent.Parent.Parent.Parent.FullName, "stubs", "SqlServer", "bin", oSaida.Parent.Name, "net10.0", "SqlServer.dll");
        oProcesso = Process.Start(new ProcessStartInfo("dotnet", "\"" + sDll + "\" " + iPorta) { UseShellExecute = false });

        DateTime dtLimite = DateTime.Now.AddSeconds(30);
        while (true)
        {
            try
            {
                // The connection succeeds once the server is listening; the probe is closed at
                // once.
                new TcpClient("127.0.0.1", iPorta).Close();
                return;
            }
            catch (SocketException)
            {
                // Retries every 100 ms for up to 30 s and rethrows at once if the process has
                // exited.
                if (DateTime.Now > dtLimite || oProcesso.HasExited)
                    throw;
                Thread.Sleep(100);
            }
        }
    }

    public static int Porta_Livre()
    {
        // Port 0 lets the OS pick a port. The listener is stopped after reading it, so the caller
        // can bind that port.
        TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
        oListener.Start();
        int iLivre = ((IPEndPoint)oListener.LocalEndpoint).Port;
        oListener.Stop();
        return iLivre;
    }

    public void Dispose()
    {
        oProcesso.Kill();
        oProcesso.WaitForExit();
    }
}

[CollectionDefinition("SqlServer")]
public class ColecaoSqlServer : ICollectionFixture<ServidorSql>
{
}
