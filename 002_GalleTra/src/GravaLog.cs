using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace GalleTra
{
    /// <summary>
    /// Daily log writer; both the lock objects and the sequence are per instance, so only calls
    /// through the same instance are serialised.
    /// </summary>
    public class GravaLog
    {
        private const int iLimite_Bloqueio = 30;
        private Object oDebugCriticalSection = new Object();
        private Object oExceptionCriticalSection = new Object();

        /// <summary>
        /// Grava mensagem no arquivo de log diário
        /// </summary>
        /// <param name="sNomeArquivo"></param>
        /// <param name="sMensagem"></param>
        /// <param name="sThread"></param>
        /// <param name="sDiretorio"></param>
        public void GravarLog(string sNomeArquivo, string sMensagem, string sThread, string sDiretorio)
        {
            GravarLog(sNomeArquivo, sMensagem, false, sThread, sDiretorio);
        }

        public void GravarLog(string sNomeArquivo, string sMensagem, bool bMonitor, string sThread, string sDiretorio)
        {
            GravarLog(sNomeArquivo, sMensagem, bMonitor, false, sThread, sDiretorio);

        } // Fim GravarLog

        /// <summary>
        /// Retries the write on failure, up to iLimite_Bloqueio+1 attempts 10 ms apart, then writes
        /// the line to a side file with ".log" appended to the name.
        /// </summary>
        public void GravarLog(string sNomeArquivo, string sMensagem, bool bMonitor, bool bArquivo_Configuracoes, string sThread, string sDiretorio)
        {
            StreamWriter writer = null, writerErro = null;
            string Nome, sLinha;
            int iSequencia;
            int iTentativas;
            string sThreadLog;

            try
            {
                // Held for the whole open/write/close so concurrent callers on this instance do
                // not interleave lines or collide on the file.
                Monitor.Enter(oDebugCriticalSection);

                // Verifica se o diretorio existe
                if (!Directory.Exists(sDiretorio))
                    Directory.CreateDirectory(sDiretorio);

                // Monta Nome do Arquivo 
                Nome = sDiretorio + sNomeArquivo + "_" + System.DateTime.Now.ToString("yyyyMMdd") + ".log";
                sLinha = string.Empty;
                iSequencia = 0;
                iTentativas = 0;
                while (true)
                {
                    // Reseta índice Geral caso chegue ao limite
                    if (iSequencia_Geral > 999)
                        iSequencia_Geral = 0;

                    try
                    {
                        sThreadLog = string.Empty;

                        // Define numero da Thread
                        if (!bMonitor)
                        {
                            if (sThread != string.Empty)
                                sThreadLog = sThread;
                            else if (Thread.CurrentThread.Name == null)
                                sThreadLog = "XXXX";
                            else
                                sThreadLog = Thread.CurrentThread.Name;
                        }

                        // Incrementa sequencia de Debug
                        if (!bMonitor)
                            iSequencia += 1;

                        // Formata Texto de acordo com o Debug
                        sLinha = sMensagem;
                        // Se não for texto para arquivo de Configurações, Formata com constantes
                        if (!bArquivo_Configuracoes)
                        {
                            // Regra de Formatação do Log:
                            // Linha será formatada, caso seja necessário, com as seguintes constantes:

                            // #GGG# - Sequencia Geral de gravacao
                            // #SSS# - Sequencia por Processo de consulta
                            // #TTT# - Thread de Processo atual
                            sLinha = sLinha.Replace("\r\n", string.Empty).
                                Replace("#GGG#", iSequencia_Geral.ToString().PadLeft(3, '0')).
                                Replace("#SSS#", iSequencia.ToString().PadLeft(3, '0')).
                                Replace("#TTT#", sThreadLog);

                        }

                        // Abre arquivo e atualiza
                        writer = new StreamWriter(Nome, true, System.Text.Encoding.GetEncoding(Funcoes.sEncoding_Padrao[0]));

                        // Grava a cadeia de entrada 
                        writer.WriteLine(sLinha);

                        writer.Flush();

                        // Fecha arquivo de texto
                        writer.Close();
                        writer.Dispose();
                        GC.SuppressFinalize(writer);
                        writer = null;

                        // A sequencia geral avança a cada gravação
                        iSequencia_Geral += 1;

                        // Sai da estrutura do loop
                        break;

                    }
                    catch (Exception e)
                    {
                        // Se não conseguiu gravar, incrementa próxima tentativa de sequencia geral
                        iSequencia_Geral += 1;
                        iTentativas += 1;

                        Thread.Sleep(10);

                        if (writer != null)
                        {
                            try
                            {
                                writer.Flush();
                            }
                            catch
                            {
                            }
                            try
                            {
                                writer.Close();
                            }
                            catch
                            {
                            }
                            try
                            {
                                writer.Dispose();
                            }
                            catch
                            {
                            }
                            try
                            {
                                GC.SuppressFinalize(writer);
                            }
                            catch
                            {
                            }
                        }

                        // Se excedeu tentativas, sai do loop e grava a exception no arquivo de erro (Outro Arquivo)
                        if (iTentativas > iLimite_Bloqueio)
                        {
                            try
                            {
                                writerErro = new StreamWriter(Nome + ".log", true, System.Text.Encoding.GetEncoding(Funcoes.sEncoding_Padrao[0]));
                                writerErro.WriteLine(sLinha + " Exception em Arquivo de Log" + e.Message);
                                writerErro.Flush();
                                writerErro.Close();
                                writerErro.Dispose();
                                GC.SuppressFinalize(writerErro);
                                writerErro = null;
                            }
                            catch
                            {
                            }

                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(oDebugCriticalSection);
            }

            // Tenta fechar os arquivos novamente... evitar lock (nao bloqueante não acontece o lock e os arquivos não são abertos em sequencia!)
            try
            {
                if (writer != null)
                {
                    writer.Flush();
                    writer.Close();
                    writer.Dispose();
                    GC.SuppressFinalize(writer);
                }
            }
            catch
            {
            }

            // Tenta fechar os arquivos novamente... evitar lock (nao bloqueante não acontece o lock e os arquivos não são abertos em sequencia!)
            try
            {
                if (writerErro != null)
                {
                    writerErro.Flush();
                    writerErro.Close();
                    writerErro.Dispose();
                    GC.SuppressFinalize(writerErro);
                }
            }
            catch
            {
            }

        } // Fim de GravarLog

        public void Atualiza_Arquivo_Sonda()
        {
            // Recupera Path do Executável
            string sAppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Atualiza File de Monitoramento
            try
            {
                StreamWriter oStreamWriter = null;
                // Overwrites the file each time, so it only ever holds the latest timestamp for an
                // external monitor to read.
                oStreamWriter = new StreamWriter(sAppPath + "\\" + "MONITOR_STATUS.TXT", false, System.Text.Encoding.GetEncoding("Windows-1252"));

                // Escreve Data e hora atual na Sonda de Monitoramento
                oStreamWriter.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));

                // Fecha arquivo
                oStreamWriter.Flush();
                oStreamWriter.Close();
                oStreamWriter.Dispose();
            }
            catch
            {

            }


        } // Fim Monitoramento de Arquivo


        int iSequencia_Geral = 1;
    }
}
