/*
 * Provides file-system helpers: listing subdirectories and files, deleting old entries, finding a
 * free file name, moving, copying, and reading or writing text and binary files. The listing
 * method Relacao_Arquivos_Classificada is the core that the other listing overloads and the delete
 * and rename routines build on; it returns bare file names, so callers join them back to the
 * directory with the shared Funcoes instance. Most methods catch exceptions themselves and report
 * failure through an empty or null result, a zero count, or a ref error message rather than
 * throwing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ionic.Zip;

namespace GalleTra
{
    public sealed class Funcoes_Arquivos
    {
        /// <summary>
        /// Shared helper instance, used here only to append a trailing path separator before names
        /// are joined to a directory.
        /// </summary>
        Funcoes oFuncoes = new Funcoes();

        //Retorna lista de sub diretorios
        public List<string> Relacao_Diretorios(string sDiretorio)
        {
            List<string> oListaDiretorios = new List<string>();

            // Se diretório não existe retorna lista de diretorios vazia
            if (!Directory.Exists(sDiretorio))
                return oListaDiretorios;

            // GetDirectories returns entries already prefixed with sDiretorio, so callers such as
            // Apaga_Arquivos_Antigos can pass them straight to Directory methods.
            string[] aDiretorios = System.IO.Directory.GetDirectories(sDiretorio);

            //Adiciona Diretorios ao retorno
            foreach (string sSubDiretorio in aDiretorios)
                oListaDiretorios.Add(sSubDiretorio);

            return oListaDiretorios;

        } // Fim Relacao_Diretorios

        public List<string> Relacao_Arquivos(string sDiretorio, string sMask)
        {
            string[] aMask = { sMask };

            // A single mask is wrapped in a one-element array; no sorting and no date prefix, so
            // plain file names come back in the order GetFiles produced them.
            return Relacao_Arquivos_Classificada(sDiretorio, aMask, Funcoes.iCLASSIFICACAO_NENHUMA, false);
        }

        public List<string> Relacao_Arquivos(string sDiretorio, string[] aMask)
        {
            return Relacao_Arquivos_Classificada(sDiretorio, aMask, Funcoes.iCLASSIFICACAO_NENHUMA, false);
        }

        public List<string> Relacao_Arquivos_Classificada(string sDiretorio, string sMask, int iClassificacao)
        {
            string[] aMask = { sMask };

            return Relacao_Arquivos_Classificada(sDiretorio, aMask, iClassificacao, false);
        }

        public List<string> Relacao_Arquivos_Classificada(string sDiretorio, string sMask, int iClassificacao, bool bManter_Data_Nome)
        {
            string[] aMask = { sMask };

            return Relacao_Arquivos_Classificada(sDiretorio, aMask, iClassificacao, bManter_Data_Nome);
        }

        /// <summary>
        /// Lists file names (without directory) matching each mask in turn, optionally sorted. For
        /// sorting by date, each name is prefixed with a 17-digit last-write timestamp so that a
        /// plain string sort orders by time. The prefix is then stripped unless bManter_Data_Nome
        /// asks to keep it. A missing directory gives an empty list.
        /// </summary>
        public List<string> Relacao_Arquivos_Classificada(string sDiretorio, string[] aMask, int iClassificacao, bool bManter_Data_Nome)
        {
            string sExtensao, strModifiedDate;
            List<string> oListaArquivos = new List<string>();
            List<string> oListaSemData;
            System.IO.FileInfo[] info;

            // Se diretório não existe retorna lista vazia
            if (!System.IO.Directory.Exists(sDiretorio))
                return oListaArquivos;

            DirectoryInfo di = new DirectoryInfo(sDiretorio);

            for (int i = 0; i < aMask.Length; i++)
            {
                // Obtém os arquivos de acordo com a máscara passada
                info = di.GetFiles(aMask[i]);

                // Se o utilizador informar uma extensão específica no filtro, obtém a extensão
                int iPosUltimoPontoMask = aMask[i].LastIndexOf(".");
                sExtensao = string.Empty;
                if (iPosUltimoPontoMask != -1)
                {
                    sExtensao = (aMask[i].Substring(iPosUltimoPontoMask)).ToUpper();
                    if (sExtensao.Contains("*"))
                        sExtensao = string.Empty;
                }

                // Reset once per mask and only assigned in date mode, so in every other mode the
                // entry is just the file name.
                strModifiedDate = string.Empty;

                for (int j = 0; j < info.Length; j++)
                {
                    // Se exigiu alguma extensão específica, valida (permite apenas esta extensão no retorno)
                    if ((sExtensao != string.Empty) && (info[j].Extension.ToUpper() != sExtensao))
                        continue;

                    // Monta o campo de Data/Hora
                    if (iClassificacao == Funcoes.iCLASSIFICACAO_DATA)
                    {
                        // The format has 4+2+2+2+2+2+3 = 17 digits, which is the width removed by
                        // Substring(17) below.
                        strModifiedDate = info[j].LastWriteTime.ToString("yyyyMMddHHmmssfff");
                    }
                    // Results from all masks go into one list, so a file matched by two masks
                    // appears twice.
                    oListaArquivos.Add(strModifiedDate + info[j].Name);
                }
            }

            // Se pedido a classificar, ordena
            if (iClassificacao != Funcoes.iCLASSIFICACAO_NENHUMA)
            {
                oListaArquivos.Sort();

                if (bManter_Data_Nome)
                    return oListaArquivos;

                if (iClassificacao == Funcoes.iCLASSIFICACAO_DATA)
                {
                    // Retira o campo de data/hora
                    oListaSemData = new List<string>();
                    for (int j = 0; j < oListaArquivos.Count; j++)
                    {
                        // Drops exactly the 17 timestamp characters added above, leaving the
                        // original file name.
                        oListaSemData.Add(oListaArquivos[j].Substring(17));
                    }
                    // Retorna o Array com a ordenação efetuada
                    return oListaSemData;
                }
            }

            // ... caso contrário retorna a lista do jeito que veio
            return oListaArquivos;

        } // Fim Relacao_Arquivos_Classificada

        public string Diretorio_Temp()
        {
            // Recupera o Diretório TEMP do Sistema
            return oFuncoes.IncludeTrailingPathDelimiter(Environment.GetEnvironmentVariable("TEMP"));
        } // Fim Diretorio_Temp

        // Apaga os arquivos com data de modificação mais antiga que a informada 
        public int Apaga_Arquivos_Antigos(string sDiretorio, string sMask, DateTime dtData)
        {
            return Apaga_Arquivos_Antigos(sDiretorio, sMask, dtData, false);
        }

        /// <summary>
        /// Returns how many directories and files were deleted. With bApagaDiretorios, each
        /// immediate subdirectory whose own last-write time is earlier than dtData is removed
        /// recursively first; then files matching sMask are checked. Any exception stops the
        /// remaining work silently, and the count reached so far is returned.
        /// </summary>
        public int Apaga_Arquivos_Antigos(string sDiretorio, string sMask, DateTime dtData, bool bApagaDiretorios)
        {
            int iRetorno = 0;

            List<string> lstOldArquivos = null;
            try
            {
                // Se for para apagar diretorios
                if (bApagaDiretorios)
                {
                    lstOldArquivos = Relacao_Diretorios(sDiretorio);
                    for (int i = 0; i < lstOldArquivos.Count; i++)
                    {
                        if (Directory.GetLastWriteTime(lstOldArquivos[i]) < dtData)
                        {
                            Directory.Delete(lstOldArquivos[i], true); // True para apagar diretorio com os sub-diretorios dentro 
                            iRetorno++; // Incrementa Retorno
                        }
                    }
                }

                // Lista os arquivos
                lstOldArquivos = Relacao_Arquivos(sDiretorio, sMask);

                // Garante o separador no final do diretório
                sDiretorio = oFuncoes.IncludeTrailingPathDelimiter(sDiretorio);

                // Percorre toda a Lista
                for (int i = 0; i < lstOldArquivos.Count; i++)
                {
                    // Se data de gravação inferior a data escolhida, apaga
                    if (File.GetLastWriteTime(sDiretorio + lstOldArquivos[i]) < dtData)
                    {
                        File.Delete(sDiretorio + lstOldArquivos[i]);
                        iRetorno++; // Incrementa Retorno
                    }
                }
            }
            catch
            {
            }

            if (lstOldArquivos != null)
            {
                lstOldArquivos.Clear();
                GC.SuppressFinalize(lstOldArquivos);
            }

            return iRetorno;
        }

        // Retora nome de arquivo original ouv adicionado a Sequencia se arquivo já existe
        public string Pesquisa_Nome_Valido(string sArquivo)
        {
            return Pesquisa_Nome_Valido(sArquivo, true);
        }

        // Retora nome de arquivo original ouv adicionado a Sequencia se arquivo já existe
        public string Pesquisa_Nome_Valido(string sArquivo, bool bExtensao_Final)
        {
            // If the name is free, it is returned unchanged and no suffix is added.
            if (!File.Exists(sArquivo))
                return sArquivo;

            int iSequencia = 0;

            // Pesquisa Extensão (Devido a possibilidade de receber .XML)
            string sextensao = System.IO.Path.GetExtension(sArquivo);

            // Pesquisa Nome do Arquivo sem extensão
            string sNomeTmp = sArquivo.Substring(0, sArquivo.Length - sextensao.Length);

            // Processa novo nome do Arquivo, onde será 
            string sNomeValido = sNomeTmp + sextensao;
            while (File.Exists(sNomeValido))
            {
                // Candidates are tried from sequence 0 upward until one does not exist. For an
                // existing "a.xml", bExtensao_Final true tries "a_00000.xml", "a_00001.xml", and
                // so on; false tries "a_.xml.00000", "a_.xml.00001". The padding is 5 digits, so
                // numbers above 99999 simply grow longer.
                sNomeValido = sNomeTmp + "_" + (bExtensao_Final ? iSequencia.ToString().PadLeft(5, '0') : "") + sextensao + (bExtensao_Final ? "" : "." + iSequencia.ToString().PadLeft(5, '0'));
                iSequencia++;
            }

            return sNomeValido;
        }

        public void RenomeiaArquivosInterrompidos(string sDiretorio, string sPadrao)
        {
            RenomeiaArquivosInterrompidos(sDiretorio, sPadrao, "__");
        }

        // Renomeia Arquivos
        public void RenomeiaArquivosInterrompidos(string sDiretorio, string sPadrao, string sChar)
        {
            string sNovoArquivo;
            sDiretorio = oFuncoes.IncludeTrailingPathDelimiter(sDiretorio);

            // With the default marker and pattern "*", the mask is "__*__", which selects names
            // that begin and end with "__".
            List<string> lstArquivos = Relacao_Arquivos(sDiretorio, sChar + sPadrao + sChar);
            for (int i = 0; i < lstArquivos.Count; i++)
            {
                // Nome vai sem as marcas do começo e do fim
                sNovoArquivo = Pesquisa_Nome_Valido(sDiretorio + lstArquivos[i].Substring(sChar.Length, lstArquivos[i].Length - 2 * sChar.Length));

                // Renomeia Arquivo
                RenameFile(sDiretorio + lstArquivos[i], sNovoArquivo);
            }

            if (lstArquivos != null)
            {
                lstArquivos.Clear();
                GC.SuppressFinalize(lstArquivos);
            }
        } // Fim RenomeiaArquivosInterrompidos

        // Renomeia Arquivos
        public void Renomeia_Arquivos(string sArquivo)
        {
            Renomeia_Arquivos(sArquivo, true);
        }

        // Renomeia Arquivos
        public void Renomeia_Arquivos(string sArquivo, bool bExtensao_Final)
        {
            // Verifica se arquivo existe
            if (!File.Exists(sArquivo))
                return;

            // Renomeia Arquivo
            RenameFile(sArquivo, Pesquisa_Nome_Valido(sArquivo, bExtensao_Final));
        }

        /// <summary>
        /// Three rule forms. An empty rule returns the name unchanged. A rule without "*" is
        /// appended as a suffix, so "a.xml" with ".bak" becomes "a.xml.bak". A rule with "*" is a
        /// file-name template placed in the original's directory, so "C:\in\a.xml" with "old_*"
        /// becomes "C:\in\old_a.xml".
        /// </summary>
        public string Processa_Renomeacao(string sNomeOriginal, string sRegraRenomeacao)
        {
            if (string.Equals(sRegraRenomeacao, string.Empty))
                return sNomeOriginal;

            else if (!sRegraRenomeacao.Contains("*"))
                return sNomeOriginal + sRegraRenomeacao;

            else
                return
                    oFuncoes.IncludeTrailingPathDelimiter(Path.GetDirectoryName(sNomeOriginal)) +
                    sRegraRenomeacao.Replace("*", Path.GetFileName(sNomeOriginal));
        }

        // Renomeia arquivo
        public void RenameFile(string sOldName, string sNewName)
        {
            string sMensagem_Erro = string.Empty;
            // The error message is collected and then discarded, so a failed rename is silent to
            // callers of this overload.
            RenameFile(sOldName, sNewName, ref sMensagem_Erro);
        }

        /// <summary>
        /// Moves the file, creating the destination folder first. Any exception, such as a
        /// destination that already exists, is reported only through sMensagem_Erro, which is reset
        /// on entry so that an empty value means success.
        /// </summary>
        public void RenameFile(string sOldName, string sNewName, ref string sMensagem_Erro)
        {
            sMensagem_Erro = string.Empty;
            try
            {
                // Verifica se a pasta de destino existe, se não, cria
                string sDiretorio = Path.GetDirectoryName(sNewName);
                if (!Directory.Exists(sDiretorio))
                    Directory.CreateDirectory(sDiretorio);

                System.IO.FileInfo oFileInfo = new System.IO.FileInfo(sOldName);
                oFileInfo.MoveTo(sNewName);

            } catch (Exception e)
            {
                sMensagem_Erro = e.Message;
            }

        } // Fim RenameFile

        // Copia arquivo
        public void CopyFile(string sOrigName, string sDestName)
        {
            string sMensagem_Erro = string.Empty;
            CopyFile(sOrigName, sDestName, ref sMensagem_Erro);
        }

        public void CopyFile(string sOrigName, string sDestName, ref string sMensagem_Erro)
        {
            CopyFile(sOrigName, sDestName, ref sMensagem_Erro, false);
        }

        /// <summary>
        /// Copies the file, creating the destination folder if needed. bOverWrite controls
        /// replacing an existing destination; the shorter overloads pass false, so an existing
        /// target produces an error message. sMensagem_Erro is written only when an exception
        /// occurs; on success it keeps whatever the caller passed in.
        /// </summary>
        public void CopyFile(string sOrigName, string sDestName, ref string sMensagem_Erro, bool bOverWrite)
        {
            // A cópia pode ser realizado de um volume para outro desde que haja permissões
            // de pasta para fazer isso.
            try
            {

                // Verifica se a pasta de destino existe, se não, cria
                string sDiretorio = Path.GetDirectoryName(sDestName);
                if (!Directory.Exists(sDiretorio))
                    Directory.CreateDirectory(sDiretorio);

                System.IO.FileInfo oFileInfo = new System.IO.FileInfo(sOrigName);
                oFileInfo.CopyTo(sDestName, bOverWrite);

            }
            catch (Exception e)
            {
                sMensagem_Erro = e.Message;
            }

        } // Fim CopyFile

        public void Grava_Arquivo_Texto(string sArquivo, string sConteudo)
        {
            // Uses the first entry of Funcoes.sEncoding_Padrao and ends the content with a
            // newline.
            Grava_Arquivo_Texto(sArquivo, sConteudo, Funcoes.sEncoding_Padrao[0], true);
        }

        public void Grava_Arquivo_Texto(string sArquivo, string sConteudo, bool bNova_Linha)
        {
            Grava_Arquivo_Texto(sArquivo, sConteudo, Funcoes.sEncoding_Padrao[0], bNova_Linha);
        }

        public void Grava_Arquivo_Texto(string sArquivo, string sConteudo, string sEncoding, bool bNova_Linha)
        {
            try
            {
                // The second argument true opens the file in append mode, creating it if absent,
                // so repeated calls add to the end rather than replace the content.
                StreamWriter oStreamWriter = new System.IO.StreamWriter(sArquivo, true, System.Text.Encoding.GetEncoding(sEncoding));

                Grava_Arquivo_Texto(oStreamWriter, sConteudo, bNova_Linha);

                // Fecha arquivo de texto
                oStreamWriter.Flush();
                oStreamWriter.Close();
                oStreamWriter.Dispose();

            }
            catch
            {
            }
        }

        public void Grava_Arquivo_Texto(StreamWriter writer, string sConteudo)
        {
            Grava_Arquivo_Texto(writer, sConteudo, true);
        }

        /// <summary>
        /// Flushes after every write so the text reaches the file even when the caller keeps the
        /// writer open across many calls. Errors are swallowed.
        /// </summary>
        public void Grava_Arquivo_Texto(StreamWriter writer, string sConteudo, bool bNova_Linha)
        {
            try
            {
                // Nova Linha ou apenas gravação
                if (bNova_Linha)
                    writer.WriteLine(sConteudo);
                else
                    writer.Write(sConteudo);

                // ---------------------------------------------------

                writer.Flush();
            }
            catch { }
        }

        public void Grava_Arquivo_Binario(string sArquivo, byte[] sConteudo)
        {
            try
            {
                // create a file, replacing one that exists
                using (FileStream oFileStream = new FileStream(sArquivo, FileMode.Create, FileAccess.Write))
                using (BinaryWriter oBinaryWriter = new BinaryWriter(oFileStream))
                {
                    // Writes the raw bytes with no length prefix; FileMode.Create above truncates
                    // any previous content first.
                    oBinaryWriter.Write(sConteudo);

                    // Fecha arquivo binario
                    oBinaryWriter.Flush();
                    oBinaryWriter.Close();
                    oFileStream.Close();
                    oFileStream.Dispose();
                }
            }
            catch
            {
            }
        }

        public string Arquivo_Texto_String(string strNomeArquivo)
        {
            return Arquivo_Texto_String(strNomeArquivo, Funcoes.sEncoding_Padrao[0]);
        }

        public string Arquivo_Texto_String(string strNomeArquivo, string sEncoding)
        {
            // A missing file and a failed read both yield an empty string, so callers cannot tell
            // either case apart from an empty file.
            if (!File.Exists(strNomeArquivo))
                return string.Empty;

            string sTexto = string.Empty;
            try
            {
                System.IO.StreamReader oFileStreamReader = new System.IO.StreamReader(strNomeArquivo, System.Text.Encoding.GetEncoding(sEncoding));
                sTexto = oFileStreamReader.ReadToEnd();
                oFileStreamReader.Close();
                oFileStreamReader.Dispose();

            }
            catch
            {
            }

            return sTexto;

        } // Fim Arquivo_Texto_String

        public byte[] Arquivo_Binario(string strNomeArquivo)
        {
            // Stays null when the file cannot be opened or read, unlike the text reader, which
            // returns an empty string.
            byte[] bRetorno = null;
            try
            {
                // create a reader with the file data
                using (FileStream oFileStream = new FileStream(strNomeArquivo, FileMode.Open, FileAccess.Read))
                using (BinaryReader oBinaryReader = new BinaryReader(oFileStream))
                {
                    // The whole stream length is read in one call; the cast to int limits this to
                    // files whose length fits in an int.
                    bRetorno = oBinaryReader.ReadBytes((int)oFileStream.Length);

                    // Fecha arquivo binario
                    oBinaryReader.Close();
                    oFileStream.Close();
                    oFileStream.Dispose();
                }
            }
            catch
            {
            }

            return bRetorno;
        }

        /// <summary>
        /// Scans files named "&lt;sNomeArquivo&gt;_*.txt" and collects the third space-separated
        /// token of each line. It stops at the first file that yields at least one value, and
        /// sArquivo_Selecionado then names that file. If no file yields a value,
        /// sArquivo_Selecionado names the last file scanned. Other failures are returned as the
        /// full exception text in sMensagem_Erro.
        /// </summary>
        public List<string> RelacaoID_Reprocessar(ref string sArquivo_Selecionado, ref string sMensagem_Erro, string sDiretorio, string sNomeArquivo)
        {
            sArquivo_Selecionado = "";
            sMensagem_Erro = "";

            List<string> aRetorno = new List<string>();
            try
            {
                // Verifica se diretório existe
                if (!System.IO.Directory.Exists(sDiretorio))
                    return new List<string>();

                // Pesquisa os arquivos com o padrão informado
                DirectoryInfo oDirectoryInfo = new DirectoryInfo(sDiretorio);
                // Only files named "<sNomeArquivo>_*.txt" are read.
                System.IO.FileInfo[] info = oDirectoryInfo.GetFiles(sNomeArquivo + "_*.txt");
                // Files are visited in the order GetFiles returns them, which decides which file
                // wins when several match.
                for (int i = 0; i < info.Length; i++)
                {
                    // Lista o arquivo
                    sArquivo_Selecionado = oFuncoes.IncludeTrailingPathDelimiter(sDiretorio) + info[i].Name;

                    using (StreamReader reader = info[i].OpenText())
                    {
                        string strLinha = "";
                        while ((strLinha = reader.ReadLine()) != null)
                        {
                            try
                            {
                                // Split uses a single space, so repeated spaces create empty
                                // tokens: "a  b 123" splits into "a", "", "b", "123" and yields
                                // "b".
                                string[] strAuxiliar = strLinha.Split(' ');
                                // Lines with fewer than three tokens throw here and are skipped by
                                // the inner catch without affecting the other lines.
                                aRetorno.Add(strAuxiliar[2]);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Se encontrou valor, já retorna
                    if (aRetorno.Count > 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception oExc)
            {
                sMensagem_Erro = oExc.ToString();
            }

            return aRetorno;
        } // End RelacaoID_Reprocessar

    }
}
