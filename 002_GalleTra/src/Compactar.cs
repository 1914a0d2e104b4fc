using System;
using System.IO;
using System.Collections.Generic;
using Ionic.Zlib;
using Ionic.Zip;

using System.Text;



namespace GalleTra
{
    /// <summary>
    /// Zip helpers built on DotNetZip (Ionic.Zip). Failures are reported by returning false or null
    /// and putting the exception text in sMensagem, not by throwing.
    /// </summary>
    public sealed class  Compactar
    {
        Funcoes_Arquivos oFuncoes_Arquivos = new Funcoes_Arquivos();
        Funcoes oFuncoes = new Funcoes();

        /// <summary>
        /// Compact previous data files of this particular day.
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <param name="sDiretorio_Origem"></param>
        /// <param name="dtData"></param>
        /// <returns></returns>
        public bool Compactar_Arquivos_Antigos(ref string sMensagem, String sDiretorio_Origem, DateTime dtData)
        {
            // The steps run in order and stop at the first failure. The logexparq subfolder comes
            // last, and sMensagem keeps the message of the step that failed.
            bool bErro = !Compactar_Arquivos_Antigos(ref sMensagem, sDiretorio_Origem, dtData, "*.log");
                if (!bErro)  bErro = !Compactar_Arquivos_Antigos(ref sMensagem, sDiretorio_Origem, dtData, "*.ini");
                if (!bErro)  bErro = !Compactar_Arquivos_Antigos(ref sMensagem, sDiretorio_Origem, dtData, "*.xml");
                if (!bErro) bErro = !Compactar_Arquivos_Antigos(ref sMensagem, oFuncoes.IncludeTrailingPathDelimiter(sDiretorio_Origem) + "logexparq", dtData, "*.log");
            return !bErro;
        }

        /// <summary>
        /// Compact files with specific extensions from older dates.
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <param name="sDiretorio_Origem"></param>
        /// <param name="dtData"></param>
        /// <param name="sExtensao"></param>
        /// <returns></returns>
        public bool Compactar_Arquivos_Antigos(ref string sMensagem, String sDiretorio_Origem, DateTime dtData, String sExtensao)
        {
            return Compactar_Arquivos_Antigos(ref sMensagem, sDiretorio_Origem, dtData, sExtensao, true, false);
        }

        //Compacta todos os arquivos passados na extensão em um ZIP.
        public bool Compactar_Arquivos_Antigos(ref string sMensagem, String sDiretorio_Origem, DateTime dtData, String sExtensao, bool bApagar_Origem, bool bManter_Extensao)
        {
            // The file names in the list are appended straight to this path, so it must end with a
            // separator.
            sDiretorio_Origem = oFuncoes.IncludeTrailingPathDelimiter(sDiretorio_Origem);
            List<String> oArquivos = null;
            bool result = false;
            bool bErro = false;


            sMensagem = String.Empty;

            try
            {
                oArquivos = oFuncoes_Arquivos.Relacao_Arquivos(sDiretorio_Origem, sExtensao);
                for (int i = 0; i < oArquivos.Count; i++)
                {
                    // Only the date part of the last write time is compared, so a file written at
                    // any hour on the same day as dtData also qualifies.
                    if  (File.GetLastWriteTime(sDiretorio_Origem + oArquivos[i]).Date <= dtData)
                    {
                        // Each file gets its own zip beside it, without a password.
                        bErro = !Compactar_Arquivo(ref sMensagem, sDiretorio_Origem, oArquivos[i], ".zip", string.Empty, bApagar_Origem, bManter_Extensao);
                        // The context is appended on success too, and then cleared in the else
                        // branch. The empty-message test below depends on that clearing.
                        sMensagem += " Diretório Atual=" + sDiretorio_Origem + " Arquivo=" + oArquivos[i];
                        
                        if (bErro)
                        {
                            break;
                        }
                        else
                            sMensagem = String.Empty;

                    }

                }
                // Success is judged by an empty message, not by bErro. An exception fills the
                // message and leaves result false.
                if (sMensagem == String.Empty)
                    result = true;

            }
            catch (Exception ex)
            {
                sMensagem = ex.Message;
            }

            if (oArquivos != null)
            {
                oArquivos.Clear();
                GC.SuppressFinalize(oArquivos);
            }

            return result;


        }

        /// <summary>
        /// Compacta um arquivo em ZIP com senha.
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <param name="sDiretorio_Origem"></param>
        /// <param name="sNome_Arquivo"></param>
        /// <param name="sPassword"></param>
        /// <returns></returns>
        public bool Compactar_Arquivo(ref string sMensagem, String sDiretorio_Origem, String sNome_Arquivo, string sPassword)
        {
            return Compactar_Arquivo(ref sMensagem, sDiretorio_Origem, sNome_Arquivo, ".zip", sPassword, true, false);
        }

        public bool Compactar_Arquivo(ref string sMensagem, String sDiretorio_Origem, String sNome_Arquivo, string sPassword, bool bApagarOrigem)
        {
            return Compactar_Arquivo(ref sMensagem, sDiretorio_Origem, sNome_Arquivo, ".zip", sPassword, bApagarOrigem, false);
        }


        /// <summary>
        /// Compacta um arquivo em ZIP com senha.
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <param name="sDiretorio_Origem"></param>
        /// <param name="sNome_Arquivo"></param>
        /// <param name="sPassword"></param>
        /// <param name="bManter_Extensao">If true, putting .Zip in the end of the file. Used for scripts files that can not accept that.</param>
        /// <returns></returns>
        public bool Compactar_Arquivo(ref string sMensagem, String sDiretorio_Origem, String sNome_Arquivo, string sExtensao, string sPassword, bool bApagarOrigem, bool bManter_Extensao)
        {
            try
            {
                sDiretorio_Origem = oFuncoes.IncludeTrailingPathDelimiter(sDiretorio_Origem);

                string sExtensaoOrigem = Path.GetExtension(sDiretorio_Origem + sNome_Arquivo);
                // With bManter_Extensao true, "a.sql" becomes "a.sql.zip". With false, the
                // extension is replaced and "a.sql" becomes "a.zip", so "a.log" and "a.ini" would
                // map to the same zip name.
                string sNomeZip = sNome_Arquivo + sExtensao;
                if (!bManter_Extensao)
                    sNomeZip = Path.ChangeExtension(sNome_Arquivo, sExtensao);

                //Remove ZIP anterior com mesmo nome, se existir
                oFuncoes_Arquivos.Renomeia_Arquivos(sDiretorio_Origem + sNomeZip, true);

                using (ZipFile zip = new ZipFile())
                {
                    // The password is set before AddFile because DotNetZip applies it to entries
                    // added afterwards. Blank or whitespace-only passwords mean no password. A
                    // null sPassword throws here, inside the try, so the call returns false.
                    if (sPassword.Trim() != string.Empty)
                        zip.Password = sPassword.Trim();
                    // The empty archive path puts the entry at the zip root, holding only the file
                    // name and not its folders.
                    zip.AddFile(sDiretorio_Origem + sNome_Arquivo, "");
                    zip.Encryption = EncryptionAlgorithm.PkzipWeak;
                    zip.CompressionLevel = CompressionLevel.BestCompression;
                    // Zip64 is written only when size or entry count needs it, so small archives
                    // stay readable by tools without Zip64.
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zip.Save(sDiretorio_Origem + sNomeZip);
                    zip.Dispose();

                }
                // The source is deleted only after Save returned. If saving throws, the original
                // file is kept.
                if (bApagarOrigem)
                    File.Delete(sDiretorio_Origem + sNome_Arquivo);
                return true;
            }
            catch (Exception e)
            {
                sMensagem = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Compacta todos os arquivos de diretórios que tem a data antiga
        /// </summary>
        /// <param name="sDiretorio_Origem"></param>
        /// <param name="dtData"></param>
        /// <returns></returns>
        public bool Compactar_Pastas_Antigas(ref string sMensagem, String sDiretorio_Origem, DateTime dtData)
        {
            return Compactar_Pastas_Antigas(ref sMensagem, sDiretorio_Origem, dtData, false);
        }

        //Compacta os diretórios que tem arquivos com data antiga.
        public bool Compactar_Pastas_Antigas(ref string sMensagem, String sDiretorio_Origem, DateTime dtData, bool bRecursivo)
        {

            bool result = false;
            List<string> oDiretorios = null;
            sMensagem = String.Empty;

            try
            {
                oDiretorios = oFuncoes_Arquivos.Relacao_Diretorios(sDiretorio_Origem);
                for (int i = 0; i < oDiretorios.Count; i++)
                {
                    // With bRecursivo, subfolders are handled before their parent is tested. A
                    // failure inside a subfolder leaves its message in sMensagem and stops this
                    // loop.
                    if (bRecursivo)
                    {
                        if (!Compactar_Pastas_Antigas(ref sMensagem, oDiretorios[i], dtData, bRecursivo))
                        {
                            break;
                        }
                    }
                    if (Directory.GetLastWriteTime(oDiretorios[i]).Date <= dtData)
                    {
                        // A qualifying folder becomes FOLDER.zip beside it, and the folder itself
                        // is deleted.
                        if (!Compactar_Arquivos(ref sMensagem, oDiretorios[i], ".zip", string.Empty))
                        {
                            break;
                        }
                    }

                }
                // As in the file version, success means no message was left by any step or
                // exception.
                if (sMensagem == String.Empty)
                    result = true;

            }
            catch (Exception ex)
            {
                sMensagem = ex.Message;
            }

            if (oDiretorios != null)
            {
                oDiretorios.Clear();
                GC.SuppressFinalize(oDiretorios);
                
            }

            return result;
        }
    
        /// <summary>
        /// Todos os arquivos do diretório serão compactados em um arquivo PASTA.zip, ao lado do diretório, que é apagado.
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <param name="sDiretorio_Origem"></param>
        /// <param name="sPassword"></param>
        /// <returns></returns>
        public bool Compactar_Arquivos(ref string sMensagem, string sDiretorio_Origem, string sPassword)
        {
            return Compactar_Arquivos(ref sMensagem, sDiretorio_Origem, ".zip", sPassword);
        }
        

        /// <summary>
        /// Todos os arquivos do diretório serão compactados em um arquivo PASTA.zip, ao lado do diretório, que é apagado.
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <param name="sDiretorio_Origem"></param>
        /// <param name="sExtensao"></param>
        /// <param name="sPassword"></param>
        /// <returns></returns>
        public bool Compactar_Arquivos(ref string sMensagem, string sDiretorio_Origem, string sExtensao, string sPassword)
        {
            //Remove ZIP anterior com mesmo nome, se existir
            oFuncoes_Arquivos.Renomeia_Arquivos(sDiretorio_Origem + sExtensao, true);

            try
            {
                 using (ZipFile CompactFile= new ZipFile())
                    {
                        sDiretorio_Origem = oFuncoes.IncludeTrailingPathDelimiter(sDiretorio_Origem);

                        if (sPassword.Trim() != string.Empty)
                            CompactFile.Password = sPassword.Trim();

                        // DotNetZip places the top-level contents of the folder as top-level
                        // entries, adding subfolders recursively.
                        CompactFile.AddDirectory(sDiretorio_Origem);
                        CompactFile.CompressionLevel = CompressionLevel.BestCompression;
                        CompactFile.Encryption = EncryptionAlgorithm.PkzipWeak;
                        CompactFile.UseZip64WhenSaving = Zip64Option.AsNecessary;
                        // The trailing separator makes GetDirectoryName return the folder itself:
                        // "C:\x\PASTA\" gives "C:\x\PASTA", so the archive is saved as
                        // "C:\x\PASTA.zip", beside the folder and not inside it.
                        CompactFile.Save(Path.GetDirectoryName(sDiretorio_Origem) + sExtensao);
                        CompactFile.Dispose();
                    }

                    // Recursive delete runs only after Save returned. Any earlier exception leaves
                    // the folder in place.
                    Directory.Delete(sDiretorio_Origem, true);
                return true;
            }
            catch (Exception e)
            {
                sMensagem = e.Message;
                return false;
            }
        }

        
        /// <summary>
        /// Faz a descompactação dos arquivos em ZIP sem senha
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <param name="sArquivo_ZIP"></param>
        /// <param name="sDiretorio_Destino"></param>
        /// <returns></returns>
        public bool Descompactar_Arquivos(ref string sMensagem, String sArquivo_ZIP, String sDiretorio_Destino)
        {
            return Descompactar_Arquivos(ref sMensagem, sArquivo_ZIP, sDiretorio_Destino,string.Empty);
        }

        /// <summary>
        /// Faz a descompactação dos arquivos em ZIP com senha
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <param name="sArquivo_ZIP"></param>
        /// <param name="sDiretorio_Destino"></param>
        /// <param name="sSenha"></param>
        /// <returns></returns>
        public bool Descompactar_Arquivos(ref string sMensagem, String sArquivo_ZIP, String sDiretorio_Destino, string sSenha)
        {
            
            try
            {
                // Opening reads the archive; a missing or unreadable file throws and is reported
                // through sMensagem.
                using (ZipFile unzip = new ZipFile(sArquivo_ZIP))
                {
                    // Only the exact empty string skips the password, and unlike compression the
                    // value is not trimmed.
                    if (sSenha != string.Empty)
                        unzip.Password = sSenha;
                    // Files already in the destination are overwritten without a prompt.
                    unzip.ExtractAll(sDiretorio_Destino, ExtractExistingFileAction.OverwriteSilently);
                    unzip.Dispose();
                }
                return true;
            }
            catch (Exception e)
            {
                sMensagem = e.Message;
                return false;
            }
        }



		/// <summary>
        /// Cria o arquivo ZIP com base em uma lista de XMLs. key=Nome e Value=Conteudo
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <param name="xmls"></param>
        /// <returns></returns>
        public byte[] CriarArquivoZip(ref String sMensagem, Dictionary<string, string> xmls)
        {

            try
            {
                // UTF-8 is used for entry names so accented names survive; the contents are also
                // stored as UTF-8 bytes.
                using (ZipFile compactado = new ZipFile(System.Text.Encoding.UTF8))
                {
						// -1 disables parallel deflate for every entry.
						compactado.ParallelDeflateThreshold = -1;
						foreach(KeyValuePair<string, string> keyValp in xmls)
						{
							// Keys become entry names; Dictionary keys are unique, so no two
							// entries share a name.
							compactado.AddEntry(keyValp.Key, Encoding.UTF8.GetBytes(keyValp.Value));
						}

						MemoryStream ms = new MemoryStream();
						// The whole archive is built in memory, and ToArray copies it out. On any
						// exception the method returns null with the message set.
						compactado.Save(ms);

						return ms.ToArray();
                }
            }
            catch (Exception e)
            {
				sMensagem = e.Message;
            }
            return null;
        }


        /// <summary>
        /// Compacta todos arquivos mantendo a estrutura de pastas ... 
        /// <para> a extensão que não será adicionada no arquivo compactdao, ex. from a folder(SAT) - All the files - .sat to (.zip)</para>
        /// </summary>
        /// <param name="sMensagem_Erro"></param>
        /// <param name="sDiretorio_Destino"></param>
        /// <param name="sExtensao"></param>
        /// <param name="nomeZip"></param>
        /// <returns></returns>
        public bool Compactar_Lista_Arquivos(ref string sMensagem_Erro, String sDiretorio_Destino, string nomeZip, string sExtensao)
        {
            try
            {

				string arquivoZip = nomeZip + sExtensao, strOrigem = sDiretorio_Destino;
				// This is the parent of the target folder. "C:\a\SAT\" gives "C:\a\SAT", which is
				// cut at the last separator to "C:\a" and becomes "C:\a\". Without the trailing
				// separator one more level is cut: "C:\a\SAT" becomes "C:\".
				string diretorioATualizado = oFuncoes.IncludeTrailingPathDelimiter(Path.GetDirectoryName(sDiretorio_Destino).Substring(0, Path.GetDirectoryName(sDiretorio_Destino).LastIndexOf(Path.DirectorySeparatorChar)));

                // CreateFromDirectory and File.Move both throw if their target already exists, so
                // leftovers in both places are removed first.
                if (File.Exists(diretorioATualizado + arquivoZip)) File.Delete(diretorioATualizado + arquivoZip);
                if (File.Exists(sDiretorio_Destino + arquivoZip)) File.Delete(sDiretorio_Destino + arquivoZip);

                string nomeArquivoZipNovo = diretorioATualizado + nomeZip + sExtensao;
                // The archive is built in the parent so it is not written into the folder being
                // read, and is then moved into that folder. This uses System.IO.Compression, with
                // no password.
                System.IO.Compression.ZipFile.CreateFromDirectory(strOrigem, nomeArquivoZipNovo);
                string nomeArquivoZipMover = sDiretorio_Destino + arquivoZip;

                File.Move(nomeArquivoZipNovo, nomeArquivoZipMover);

                return true;
            }
            catch (Exception e)
            {
                sMensagem_Erro = e.Message;
            }
            return false;
        }



    }

}
