/*
 * Keeps no copy of the file: every read and write starts from Le_Linhas, which loads all lines
 * again, so changes made on disk between calls are seen. Busca_Secao finds the header line,
 * Fim_Secao ends the section at the next line whose trimmed text starts with "[", and Busca_Chave
 * searches only between the two. Write changes that list in memory and writes all of it back in
 * the encoding used for reading, Funcoes.sEncoding_Padrao[0].
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GalleTra
{
    /// <summary>
    /// Arquivo INI de linhas [SECAO] e CHAVE=valor, em código gerenciado. Seções e chaves não
    /// distinguem maiúsculas; cada Write grava o arquivo na hora, criando arquivo, seção ou chave.
    /// </summary>
    public class IniReader
    {
        private string sFilename;

        public string Filename
        {
            get { return sFilename; }
        }

        public IniReader(string _sFilename)
        {
            sFilename = _sFilename;
        }

        /// <summary>
        /// Devolve o valor da chave, ou "" quando a seção ou a chave não existem.
        /// </summary>
        public string ReadString(string sSecao, string sChave)
        {
            List<string> oLinhas = Le_Linhas();
            int iLinha = Busca_Chave(oLinhas, sSecao, sChave);
            if (iLinha < 0)
                return string.Empty;

            // The value is everything after the first "=", trimmed at both ends, so a line "URL =
            // a=b " gives "a=b".
            return oLinhas[iLinha].Substring(oLinhas[iLinha].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Devolve 0 quando a chave não existe ou não é um número.
        /// </summary>
        public int ReadInteger(string sSecao, string sChave)
        {
            int iValor;
            // A missing key gives "", which TryParse rejects, so a missing key, "12x" and a stored
            // "0" all give 0.
            if (int.TryParse(ReadString(sSecao, sChave), out iValor))
                return iValor;

            return 0;
        }

        public void Write(string sSecao, string sChave, int iValor)
        {
            Write(sSecao, sChave, iValor.ToString());
        }

        public void Write(string sSecao, string sChave, string sValor)
        {
            List<string> oLinhas = Le_Linhas();
            string sLinha = sChave + "=" + sValor;
            int iLinha = Busca_Chave(oLinhas, sSecao, sChave);
            int iSecao = Busca_Secao(oLinhas, sSecao);

            if (iLinha >= 0)
                oLinhas[iLinha] = sLinha;
            else if (iSecao < 0)
            {
                // With no such section, the header and the key go to the end of the file.
                oLinhas.Add("[" + sSecao + "]");
                oLinhas.Add(sLinha);
            }
            else
            {
                // Entra depois da última linha preenchida da seção
                int iFim = Fim_Secao(oLinhas, iSecao);
                // Blank lines at the end of the section are skipped so they stay before the next
                // header. With "[REDE]" at 2, "A=1" at 3, "" at 4 and "[OUTRA]" at 5, Fim_Secao
                // gives 5, the loop stops at 4, and the key is inserted at 4. The loop never goes
                // back past the line after the header.
                while (iFim > iSecao + 1 && oLinhas[iFim - 1].Trim() == string.Empty)
                    iFim--;
                oLinhas.Insert(iFim, sLinha);
            }

            File.WriteAllLines(sFilename, oLinhas.ToArray(), Encoding.GetEncoding(Funcoes.sEncoding_Padrao[0]));
        }

        private List<string> Le_Linhas()
        {
            if (!File.Exists(sFilename))
                return new List<string>();

            return new List<string>(File.ReadAllLines(sFilename, Encoding.GetEncoding(Funcoes.sEncoding_Padrao[0])));
        }

        private int Busca_Secao(List<string> oLinhas, string sSecao)
        {
            for (int i = 0; i < oLinhas.Count; i++)
            {
                // Only the outer spaces of the line are trimmed, so "[ REDE ]" does not match
                // "REDE". With repeated headers the first one wins.
                if (string.Equals(oLinhas[i].Trim(), "[" + sSecao + "]", StringComparison.OrdinalIgnoreCase))
                    return i;
            }

            return -1;
        }

        private int Fim_Secao(List<string> oLinhas, int iSecao)
        {
            int iFim = iSecao + 1;
            while (iFim < oLinhas.Count && !oLinhas[iFim].Trim().StartsWith("["))
                iFim++;

            return iFim;
        }

        private int Busca_Chave(List<string> oLinhas, string sSecao, string sChave)
        {
            int iSecao = Busca_Secao(oLinhas, sSecao);
            if (iSecao < 0)
                return -1;

            for (int i = iSecao + 1; i < Fim_Secao(oLinhas, iSecao); i++)
            {
                int iPos = oLinhas[i].IndexOf('=');
                // iPos > 0 skips lines that start with "=" or have none, and the first matching
                // key in the section wins.
                if (iPos > 0 && string.Equals(oLinhas[i].Substring(0, iPos).Trim(), sChave, StringComparison.OrdinalIgnoreCase))
                    return i;
            }

            return -1;
        }
    }
}
