/*
 * Converts text to numbers and dates, and formats values as SQL literal text. It also cuts
 * fixed-width fields out of text lines, measures and prints durations, builds directories, reads
 * machine and user details, and updates WinForms labels from any thread. Many parsers catch their
 * own errors and return a default: zero, DateTime.MinValue or an empty string. The SQL formatters
 * turn those defaults into the keyword NULL, so a date string that fails in StrToDateTime reaches
 * FormataDataBD as MinValue and comes out as NULL. Static state includes the _V1 to _V4 version
 * numbers written by Versao_Aplicativo, the single-instance mutex and the thread-number lock. The
 * list of error fragments that suppress logging belongs to each instance and stays empty until
 * ErrosNaoGerarLog fills it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Drawing;
using System.Reflection;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Ionic.Zip;
using DB;
using System.Linq;
using Beltaro.Tools;

namespace GalleTra
{
    public sealed class Funcoes
    {
        #region Inicializacao

        /// <summary>
        /// Lower bound for Seleciona_Numero_Thread. A number below it, or above iMAXIMO_THREAD, is
        /// reset to this value before the increment, so the lowest number handed out is 4096.
        /// </summary>
        public const int iMINIMO_THREAD = 4095;
        /// <summary>
        /// Upper bound checked by Seleciona_Numero_Thread. 65534 is still accepted and becomes
        /// 65535, the highest number it returns.
        /// </summary>
        private const int iMAXIMO_THREAD = 65534;
        /// <summary>
        /// Digit pool for RandomString; Somente_Numeros also uses it to decide which characters to
        /// keep.
        /// </summary>
        public const string sNumeros = "0123456789";
        /// <summary>
        /// Letter pool for RandomString; alphanumeric strings draw from this text followed by
        /// sNumeros.
        /// </summary>
        public const string sLetras = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        public const string sHexadecimal = @"ABCDEF";
        /// <summary>
        /// Holds the named mutex created by IsSingleInstance, so the handle stays referenced while
        /// the process runs.
        /// </summary>
        private static Mutex mutex = null;
        /// <summary>
        /// Static, so every instance shares it as the lock object in Seleciona_Numero_Thread.
        /// </summary>
        private static Object lockThread = new Object();
        /// <summary>
        /// Message fragments that suppress logging. Each instance has its own list, which stays
        /// empty until ErrosNaoGerarLog runs; GerarLog reads it.
        /// </summary>
        private List<string> lstNaoGerarLogErro = new List<string>();

        /// <summary>
        /// Bancos_Validos loads these items into the database-type combo, in this order.
        /// </summary>
        private static string[] aTipo_Bancos = { "SQLServer", "Oracle" };
        /// <summary>
        /// MID_Validos loads these items into its combo, in this order.
        /// </summary>
        public static string[] aTipo_MID = { "MID NFe", "MID-e" };

        public static string[] sLinhas_NFe = {
        "Autorizadas",
        "Lotes Pendentes",
        "Aguardando Autorização",
        "Notas Aguardando Verificação",
        "Aguardando Contingência",
        "Rejeitadas dia",
        "Emails Pendentes" };

        public static string[] sLinhas_NFCe = {
        "Autorizadas",
        "Envio Contingência",
        "Retorno Contingência",
        "Processo Incompleto",
        "Rejeitadas dia",
        "Emails Pendentes",
        "Certificados Expirados",
        "Pendentes Integração",
        "Download XML" };

        /// <summary>
        /// Conteudo_Arquivo_Configuracoes reads the configuration file with the code page named by
        /// the first entry.
        /// </summary>
        public static string[] sEncoding_Padrao = { "Windows-1252" };

        #region Classificar Lista
        public static int iCLASSIFICACAO_NENHUMA = 0;
        public static int iCLASSIFICACAO_NOME = 1;
        public static int iCLASSIFICACAO_DATA = 2;
        #endregion Classificar Lista

        #region Versao_Aplicativo
        public static int V1 = 0;
        public static int V2 = 0;
        public static int V3 = 0;
        public static int V4 = 0;
        /// <summary>
        /// Versao_Aplicativo writes the major, minor, build and revision of the last assembly it
        /// read into these four fields. Being static, they are shared by every caller.
        /// </summary>
        public static int _V1 = 0;
        public static int _V2 = 0;
        public static int _V3 = 0;
        public static int _V4 = 0;
        #endregion Versao Aplicativo

        #region Strings

        /// <summary>
        /// Selectors for the iTipo argument of RandomString. Any value other than iALFABETICO or
        /// iNUMERICO, including iALFANUMERICO, draws from letters and digits together.
        /// </summary>
        public static int iALFABETICO = 0;
        public static int iNUMERICO = 1;
        public static int iALFANUMERICO = 2;
        public static string[] strLetras = { "2", "0", "1", "s", "l", "p", "c", "b", "a", "m", "g", "f", "4", "t", "r", "v,h,5,d,6,e,j,3,8,i,7,n,w,o,9,k,y,z,u,q,x,@" };
        #endregion Strings

        #endregion Inicializacao

        #region

        /// <summary>
        /// Commas in sArray are stripped before the search, so a list written as "a,b,c" is
        /// searched as "abc" and a comma itself is never found.
        /// </summary>
        public bool caracter_no_array(String sArray, Char cChar)
        {
            return (!(sArray.Replace(",", "").IndexOf(cChar) == -1));
        }

        /// <summary>
        /// The position is counted in the text without commas: for "a,b,c" and 'c' the result is 2,
        /// not 4. Returns -1 when the character is absent.
        /// </summary>
        public int caracter_no_array_Posicao(String sArray, Char cChar)
        {
            return (sArray.Replace(",", "")).IndexOf(cChar);
        }

        /// <summary>
        /// Case-insensitive ordinal search that returns the first matching index. Returns -1 for a
        /// null search value or when nothing matches.
        /// </summary>
        public Int32 IndexOf(List<string> oLista, string sPesquisa)
        {
            if (sPesquisa == null)
                return -1;

            for (int i = 0; i < oLista.Count; ++i)
            {
                if (String.Equals(oLista[i], sPesquisa, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        #endregion

        #region String

        public string QuotedStr(object oValor)
        {
            return QuotedStr(oValor.ToString());
        }

        /// <summary>
        /// Doubles every single quote and wraps the result in single quotes, giving a SQL string
        /// literal: it's becomes 'it''s'.
        /// </summary>
        public string QuotedStr(string sValor)
        {
            return "'" + sValor.Replace("'", "''") + "'";
        }
        /// <summary>
        /// 
        /// Função para concatenar dois arrays do tipo char !
        /// 
        /// </summary>
        /// <param name="char1"></param>
        /// <param name="char2"></param>
        /// <returns></returns>
        public char[] Concatena_Char(Char[] char1, Char[] char2)
        {
            string aString = new string(char1);
            aString = aString + new string(char2);
            char[] b = aString.ToCharArray();
            return b;
        }

        /// <summary>
        /// Null or empty text becomes the bare SQL keyword NULL; any other text is quoted by
        /// QuotedStr.
        /// </summary>
        public string Converte_NULL(string sValor)
        {
            if (string.IsNullOrEmpty(sValor))
                return "NULL";
            else
                return QuotedStr(sValor);
        }

        /// <summary>
        /// Both 0 and int.MinValue count as no value, so a real zero cannot be written through this
        /// overload.
        /// </summary>
        public string Converte_NULL(int iValor)
        {
            if (iValor == 0 || iValor == int.MinValue)
                return "NULL";
            else
                return iValor.ToString();
        }

        /// <summary>
        /// Zero and double.MinValue become NULL. Other values go through FormataDouble, which gives
        /// '.' as the decimal mark.
        /// </summary>
        public string Converte_NULL(double dbValor)
        {
            if (dbValor == 0 || dbValor == double.MinValue)
                return "NULL";
            else
                return FormataDouble(dbValor);
        }

        public int StrToInt(string sValor)
        {
            return (StrToIntDef(sValor, 0));
        }

        public int StrToInt (object obj)
        {
            return (StrToIntDef(obj.ToString(), 0));
        }

        /// <summary>
        /// Accepts only unsigned digit strings, so "-5", " 12" and "1.0" return iDefault. A digit
        /// string too large for Int32 makes Convert throw, and the catch also turns that into
        /// iDefault.
        /// </summary>
        public int StrToIntDef(string sValor, int iDefault)
        {
            try
            {
                if (sValor == null || sValor == string.Empty)
                    return iDefault;              

                if (System.Text.RegularExpressions.Regex.IsMatch(sValor, "^\\d+$"))
                    return Convert.ToInt32(sValor);

                return iDefault;                
            }

            catch
            {
                return iDefault;
            }
        }

        public double StrToDouble(string sValor)
        {
            return (StrToDoubleDef(sValor, 0));
        }

        public double StrToDouble(object obj)
        {
            return StrToDoubleDef(obj.ToString(), 0);
        }

        /// <summary>
        /// Dots are removed before parsing, so they act as thousands separators. "1.234,56" reaches
        /// double.Parse as "1234,56", which the current culture must read with ',' as the decimal
        /// mark. Null, empty or unparsable text yields dbDefault.
        /// </summary>
        public double StrToDoubleDef(string sValor, double dbDefault)
        {
            try
            {
                if (sValor == null || sValor == string.Empty)
                    return dbDefault;

                return double.Parse(sValor.Replace(".", string.Empty));
            }

            catch
            {
                return dbDefault;
            }
        }

        public decimal StrToDecimal(string sValor)
        {
            return (StrToDecimalDef(sValor, 0));
        }

        public decimal StrToDecimal(object obj)
        {
            return (StrToDecimalDef(obj.ToString(), 0));
        }

        /// <summary>
        /// Uses the same dot-stripping rule as StrToDoubleDef, parsing a decimal with the current
        /// culture; any failure yields dbDefault.
        /// </summary>
        public decimal StrToDecimalDef(string sValor, decimal dbDefault)
        {
            try
            {
                if (sValor == null || sValor == string.Empty)
                    return dbDefault;

                return decimal.Parse(sValor.Replace(".", string.Empty));
            }

            catch
            {
                return dbDefault;
            }
        }

        /// <summary>
        /// True for null as well as empty text, since ToString maps both to an empty string.
        /// </summary>
        public bool ToStringIsEmpty(object oValor)
        {
            return (ToString(oValor) == string.Empty);
        }

        /// <summary>
        /// Returns an empty string for null, because the NullReferenceException is caught, and for
        /// objects whose ToString is empty. Callers can therefore test emptiness without their own
        /// null checks.
        /// </summary>
        public string ToString(object oValor)
        {
            try
            {
                if (string.IsNullOrEmpty(oValor.ToString()))
                    return string.Empty;

                return oValor.ToString();
            }

            catch
            {
                return string.Empty;
            }
        }
        #endregion String

        #region Data Hora
        /// <summary>
        /// Date-only parse; the ten-character cut in StrToDateTime removes any time part after the
        /// date.
        /// </summary>
        public DateTime StrToDate(object sValor)
        {
            return StrToDateTime(ToString(sValor), false);
        }

        public DateTime StrToDateTime(object sValor)
        {
            return StrToDateTime(ToString(sValor), true);
        }

        /// <summary>
        /// Day and month are padded to two digits before an exact pt-BR parse, so "5/3/2024 8:7:09"
        /// becomes "05/03/2024 08:07:09". Any failure, such as a missing field or an invalid value,
        /// returns DateTime.MinValue, which the SQL formatters below turn into NULL.
        /// </summary>
        public DateTime StrToDateTime(string sValor, bool bHora)
        {
            IFormatProvider culture = new System.Globalization.CultureInfo("pt-BR", true);

            try
            {
                if (sValor == null || sValor == string.Empty)
                    return DateTime.MinValue;

                if (bHora)
                {
                    string[] horaData = sValor.Split(' ');
                    string[] data = horaData[0].Split('/');
                    string[] hora = { "00", "00", "00" };
                    string sHora = "00:00:00";
                    // Hour and minute are padded but the seconds are not, so the seconds must
                    // already have two digits. A time with fewer than three colon-separated parts
                    // goes out of range on the index and ends in the catch.
                    if (horaData.Length > 1)
                    {
                        hora = horaData[1].Split(':');
                        sHora = hora[0].PadLeft(2, '0') + ":" + hora[1].PadLeft(2, '0') + ":" + hora[2];
                    }
                    sValor = data[0].PadLeft(2, '0') + "/" + data[1].PadLeft(2, '0') + "/" + data[2] + " " + sHora;

                    return DateTime.ParseExact(sValor, "dd/MM/yyyy HH:mm:ss", culture, DateTimeStyles.NoCurrentDateDefault);
                }
                else
                {
                    // Without a time, any text after the year survives the padding, so the first
                    // ten characters are taken: "1/2/2024 10:00" becomes "01/02/2024".
                    string[] data = sValor.Split('/');
                    sValor = data[0].PadLeft(2, '0') + "/" + data[1].PadLeft(2, '0') + "/" + data[2];
                    return DateTime.ParseExact(sValor.Substring(0, 10), "dd/MM/yyyy", culture, DateTimeStyles.NoCurrentDateDefault);
                }
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Builds "day/month/year" text from the month's day count and parses it again with a zero
        /// time. February 2024 gives "29/2/2024", then 29/02/2024 00:00:00.
        /// </summary>
        public DateTime Ultimo_dia_Mes(DateTime aDate)
        {
            return StrToDateTime(DateTime.DaysInMonth(aDate.Year, aDate.Month) + "/" + aDate.Month + "/" + aDate.Year);
        }

        #endregion Data Hora

        #region Conversão

        /// <summary>
        /// 
        /// Função para converter Boolean em string formatada para SQL OK!
        /// 
        /// </summary>
        /// <param name="bBoolean"></param>
        /// <returns></returns>
        public string Converte_Boolean(bool bBoolean)
        {
            return Converte_Boolean(bBoolean, true, "S", "N");
        }

        public string Converte_Boolean(bool bBoolean, bool bAspas)
        {
            return Converte_Boolean(bBoolean, bAspas, "S", "N");
        }

        /// <summary>
        /// Picks the true or false text and quotes it when bAspas is set. The shorter overloads use
        /// "S" and "N" with quotes, so they produce 'S' or 'N' as SQL literals.
        /// </summary>
        public string Converte_Boolean(bool bBoolean, bool bAspas, string sChecked, string sUncheked)
        {
            string sBoolean = bBoolean ? sChecked : sUncheked;

            if (bAspas)
                sBoolean = QuotedStr(sBoolean);

            return sBoolean;
        }

        public string BooleanToBit(bool bValor)
        {
            if (bValor)
                return "1";
            else
                return "0";
        }

        public string StringToBit(string sValor)
        {
            return StringToBit(sValor, "S");
        }

        /// <summary>
        /// Compares with sTrue ignoring case; any other text, null included, gives "0".
        /// </summary>
        public string StringToBit(string sValor, string sTrue)
        {
            if (string.Equals(sValor, sTrue, StringComparison.OrdinalIgnoreCase))
                return "1";
            else
                return "0";
        }

        public string FormataDouble(Object oValor)
        {
            return FormataDouble(StrToDouble(oValor));
        }

        /// <summary>
        /// double.MinValue is written as "0". Other values are printed with the current culture and
        /// passed to the string overload, so under pt-BR 1234.5 prints "1234,5" and becomes
        /// "1234.5".
        /// </summary>
        public string FormataDouble(Double dbValor)
        {
            if (dbValor == double.MinValue)
                return "0";
            else
                return FormataDouble(dbValor.ToString());
        }

        /// <summary>
        /// Drops dots as thousands separators and turns the comma into a dot, giving decimal text
        /// for SQL: "1.234,56" becomes "1234.56".
        /// </summary>
        public string FormataDouble(string sValor)
        {
            return sValor.Replace(".", string.Empty).Replace(',', '.');
        }

        public string FormataDecimal(Object oValor)
        {
            return FormataDecimal(StrToDecimal(oValor));
        }

        /// <summary>
        /// Works like FormataDouble but for decimals; decimal.MinValue is written as "0".
        /// </summary>
        public string FormataDecimal(decimal dbValor)
        {
            if (dbValor == decimal.MinValue)
                return "0";
            else
                return FormataDecimal(dbValor.ToString());
        }

        public string FormataDecimal(string sValor)
        {
            return sValor.Replace(".", string.Empty).Replace(',', '.');
        }

        #endregion Conversão

        #region ListView
        /// <summary>
        /// 
        /// Função para converter Array de Strings em String!
        /// 
        /// </summary>
        /// <param name="stlLista"></param>
        /// <returns></returns>
        public string Converte_ArrayToString(List<string> stlLista)
        {
            // Joins the entries with ';' and no trailing separator, and an empty list gives an
            // empty string. Converte_StringToArray reads this format back.
            string strConvertida = string.Empty;

            for (int iCount = 0; iCount < stlLista.Count; iCount++)
            {
                if (strConvertida != string.Empty)
                    strConvertida += ";";

                strConvertida += stlLista[iCount];
            }

            return strConvertida;
        }

        /// <summary>
        /// 
        /// Função para converter String separada por caracter em uma Array.
        /// 
        /// </summary>
        /// <param name="stlLista"></param>
        /// <param name="sString"></param>
        public void Converte_StringToArray(ref List<string> stlLista, string sString)
        {
            // Appends to the given list rather than replacing its contents. One trailing ';' is
            // dropped, entries are trimmed and blank ones are skipped, so "a; ;b;" adds "a" and
            // "b". An empty string adds nothing.
            if (sString == string.Empty)
                return;
            if (sString[sString.Length - 1] == ';')
                sString = sString.Substring(0, sString.Length - 1);
            string[] strLista = sString.Split(';');

            for (int iCount = 0; iCount < strLista.Length; iCount++)
            {
                if (strLista[iCount].Trim() != string.Empty)
                    stlLista.Add(strLista[iCount].Trim());
            }
        }
        #endregion ListView

        #region Converter Decimal/Hexadecimal

        /// <summary>
        /// Returns the UTF-16 code of the character: 'A' gives 65.
        /// </summary>
        public int toASCII(char cValor)
        {
            return Convert.ToChar(cValor);
        }

        /// <summary>
        /// Lower-case hexadecimal padded to at least two digits: 10 gives "0a", 4096 gives "1000".
        /// </summary>
        public string IntToHex(int intValor)
        {
            return string.Format("{0:x2}", intValor);
        }

        /// <summary>
        /// Text that is not valid hexadecimal leaves num at 0, so the result is 0. The value then
        /// passes through int, so it has to fit within int.MaxValue.
        /// </summary>
        public int hexToInt(string strValor)
        {
            UInt32 num = 0;
            try
            {
                num = Convert.ToUInt32(strValor, 16);
            }
            catch
            {
            }

            return Convert.ToInt32(num.ToString());
        }
        #endregion

        #region Strings

        /// <summary>
        /// 
        /// Pega "n" caracteres da String pela Direita!
        /// 
        /// </summary>
        /// <param name="sValor"></param>
        /// <param name="iLen"></param>
        /// <returns></returns>
        public string strRight(string sValor, int iLen)
        {
            // Returns the whole string when iLen reaches its length: ("12345", 2) gives "45", and
            // ("12", 5) gives "12".
            if (iLen >= sValor.Length)
                return sValor;

            return sValor.Substring(sValor.Length - iLen);
        }

        /// <summary>
        /// 
        /// Pega "n" caracteres da String pela Esquerda!
        /// 
        /// </summary>
        /// <param name="sValor"></param>
        /// <param name="iLen"></param>
        /// <returns></returns>
        public string strLeft(string sValor, int iLen)
        {
            // Same rule from the left: ("12345", 2) gives "12".
            if (iLen >= sValor.Length)
                return sValor;

            return sValor.Substring(0, iLen);
        }

        /// <summary>
        /// 
        /// Função para Apagar o caracter informado à Esquerda!
        /// 
        /// </summary>
        /// <param name="sValor"></param>
        /// <param name="cChar"></param>
        public string strTrimChL(string sValor, char cChar)
        {
            // Removes every leading occurrence of cChar: ("000120", '0') gives "120", and a string
            // made only of '0' gives an empty string.
            string sret = sValor;
            while (sret.Length > 0 && sret[0] == cChar)
            {
                sret = sret.Substring(1);
            }

            return sret;
        }

        /// <summary>
        /// Rearranges compact digits into "dd/MM/yyyy[ HH:mm:ss]" text and lets StrToDateTime parse
        /// it. Masks are compared after upper-casing. Two-digit years are placed in the 2000s, and
        /// time-only masks use the date 01/01/2000. Returns true only when the parse did not fall
        /// back to DateTime.MinValue.
        /// </summary>
        public Boolean ConverteDataHora(string sDataHora, string sFormato, ref DateTime dtDataHora)
        {
            dtDataHora = DateTime.MinValue;
            // Restores leading zeros lost when the value was kept as a number: "52024" with
            // "MMYYYY" becomes "052024", then "01/05/2024".
            sDataHora = sDataHora.PadLeft(sFormato.Length, '0');
            sFormato = sFormato.ToUpper();
            bool bHora = false;

            if (string.Equals(sFormato, "MMYYYY"))
            {
                // A month and year value is given day 01.
                sDataHora = "01/" + sDataHora.Substring(0, 2) + "/" + sDataHora.Substring(2, 4);
            }
            else if (string.Equals(sFormato, "DDMMYYYY"))
            {
                sDataHora = sDataHora.Substring(0, 2) + "/" + sDataHora.Substring(2, 2) + "/" + sDataHora.Substring(4, 4);
            }
            else if (string.Equals(sFormato, "DDMMYY"))
            {
                sDataHora = sDataHora.Substring(0, 2) + "/" + sDataHora.Substring(2, 2) + "/20" + sDataHora.Substring(4, 2);
            }
            else if (string.Equals(sFormato, "DDMMYYHHMM"))
            {
                bHora = true;
                sDataHora = sDataHora.Substring(0, 2) + "/" + sDataHora.Substring(2, 2) + "/20" + sDataHora.Substring(4, 2) + " " +
                    sDataHora.Substring(6, 2) + ":" + sDataHora.Substring(8, 2) + ":00";
            }
            else if (string.Equals(sFormato, "DD/MM/YY"))
            {
                sDataHora = sDataHora.Substring(0, 2) + "/" + sDataHora.Substring(3, 2) + "/20" + sDataHora.Substring(6, 2);
            }
            else if (string.Equals(sFormato, "YYYYMMDD"))
            {
                sDataHora = sDataHora.Substring(6, 2) + "/" + sDataHora.Substring(4, 2) + "/" + sDataHora.Substring(0, 4);
            }
            else if (string.Equals(sFormato, "YYYYMMDDHHMM"))
            {
                bHora = true;
                sDataHora = sDataHora.Substring(6, 2) + "/" + sDataHora.Substring(4, 2) + "/" + sDataHora.Substring(0, 4) + " " + sDataHora.Substring(8, 2) + ":" + sDataHora.Substring(10, 2) + ":00";
            }
            else if (string.Equals(sFormato, "YYYYMMDDHHMMSS"))
            {
                bHora = true;
                sDataHora = sDataHora.Substring(6, 2) + "/" + sDataHora.Substring(4, 2) + "/" + sDataHora.Substring(0, 4) + " " + sDataHora.Substring(8, 2) + ":" + sDataHora.Substring(10, 2)
                    + ":" + sDataHora.Substring(12, 2);
            }
            else if (string.Equals(sFormato, "YYMMDD"))
            {
                // The year comes first, so "240524" becomes 24/05/2024.
                sDataHora = sDataHora.Substring(4, 2) + "/" + sDataHora.Substring(2, 2) + "/20" + sDataHora.Substring(0, 2);
            }
            else if (string.Equals(sFormato, "YYMMDDHHMM"))
            {
                bHora = true;
                sDataHora = sDataHora.Substring(4, 2) + "/" + sDataHora.Substring(2, 2) + "/20" + sDataHora.Substring(0, 2) + " "
                    + sDataHora.Substring(6, 2) + ":" + sDataHora.Substring(8, 2) + ":00";
            }
            else if (string.Equals(sFormato, "DDMMYYYYHHMMSS"))
            {
                bHora = true;
                sDataHora = sDataHora.Substring(0, 2) + "/" + sDataHora.Substring(2, 2) + "/" + sDataHora.Substring(4, 4) + " " + sDataHora.Substring(8, 2) + ":" +
                    sDataHora.Substring(10, 2) + ":" + sDataHora.Substring(12, 2);
            }
            else if (string.Equals(sFormato, "DDMMYYHHMMSS"))
            {
                bHora = true;
                sDataHora = sDataHora.Substring(0, 2) + "/" + sDataHora.Substring(2, 2) + "/20" + sDataHora.Substring(4, 2) + " " + sDataHora.Substring(6, 2) + ":" +
                    sDataHora.Substring(8, 2) + ":" + sDataHora.Substring(10, 2);
            }
            else if (string.Equals(sFormato, "DDMMYYYYHHMM"))
            {
                bHora = true;
                sDataHora = sDataHora.Substring(0, 2) + "/" + sDataHora.Substring(2, 2) + "/" + sDataHora.Substring(4, 4) + " " + sDataHora.Substring(8, 2) + ":" +
                    sDataHora.Substring(10, 2) + ":00";
            }
            else if (string.Equals(sFormato, "HHMM"))
            {
                bHora = true;
                sDataHora = "01/01/2000 " + sDataHora.Substring(0, 2) + ":" + sDataHora.Substring(2, 2) + ":00";
            }
            else if (string.Equals(sFormato, "HHMMSS"))
            {
                bHora = true;
                sDataHora = "01/01/2000 " + sDataHora.Substring(0, 2) + ":" + sDataHora.Substring(2, 2) + ":" + sDataHora.Substring(4, 2);
            }

            // A mask not listed above leaves the text as it is, and it is parsed as a date-only
            // "dd/MM/yyyy" value.
            dtDataHora = StrToDateTime(sDataHora, bHora);

            return (dtDataHora != DateTime.MinValue);
        }

        /// <summary>
        /// Wraps the yyyyMMdd result in single quotes. NULL stays bare, so it remains a SQL
        /// keyword.
        /// </summary>
        public string FormataDataBD_Aspas(string sData, string sTipoBancoDados)
        {
            string sRetorno = FormataDataBD(sData, sTipoBancoDados);

            if (sRetorno != "NULL")
                sRetorno = "'" + sRetorno + "'";

            return sRetorno;
        }

        /// <summary>
        /// 
        /// Função para preparar a Data (string) para gravação no banco de dados apropriado OK!
        /// 
        /// </summary>
        /// <param name="sData"></param>
        /// <param name="sTipoBancoDados"></param>
        /// <returns></returns>
        public string FormataDataBD(string sData, string sTipoBancoDados)
        {
            // Pads day and month, parses the date through StrToDate and passes it to the DateTime
            // overload. Empty text or any failure gives "NULL".
            DateTime dtData;

            try
            {
                if (sData == null || sData == string.Empty)
                    return "NULL";

                string[] data = sData.Split('/');
                sData = data[0].PadLeft(2, '0') + "/" + data[1].PadLeft(2, '0') + "/" + data[2];

                dtData = StrToDate(sData.Substring(0, 10));
            }
            catch
            {
                return "NULL";
            }

            return FormataDataBD(dtData, sTipoBancoDados);
        }

        public string FormataDataBD_Aspas(DateTime dtData, string sTipoBancoDados)
        {
            string sRetorno = FormataDataBD(dtData, sTipoBancoDados);

            if (!string.Equals(sRetorno, "NULL"))
                sRetorno = "'" + sRetorno + "'";

            return sRetorno;
        }

        /// <summary>
        /// DateTime.MinValue, the failure value used throughout this class, becomes NULL; any other
        /// date becomes compact "yyyyMMdd" text such as "20240524".
        /// </summary>
        public string FormataDataBD(DateTime dtData, string sTipoBancoDados)
        {
            if (dtData == DateTime.MinValue)
            {
                return "NULL";
            }
            else
            {
                return dtData.ToString("yyyyMMdd");
            }
        }

        public string FormataDataHoraBD_Aspas(string sDataHora, string sTipoBancoDados)
        {
            string sRetorno = FormataDataHoraBD(sDataHora, sTipoBancoDados);

            if (!string.Equals(sRetorno, "NULL"))
                sRetorno = "'" + sRetorno + "'";

            return sRetorno;
        }

        /// <summary>
        /// 
        /// Função para preparar a Data/Hora (string) para gravação no banco de dados apropriado OK!
        /// 
        /// </summary>
        /// <param name="sDataHora"></param>
        /// <param name="sTipoBancoDados"></param>
        /// <returns></returns>
        public string FormataDataHoraBD(string sDataHora, string sTipoBancoDados)
        {
            // Parses with a time through StrToDateTime, so "5/3/2024 8:07:09" becomes "2024-03-05
            // 08:07:09". Empty or unparsable text becomes NULL.
            DateTime dtDataHora;

            try
            {
                if (sDataHora == null || sDataHora == string.Empty)
                    return "NULL";
                dtDataHora = StrToDateTime(sDataHora);
            }
            catch
            {
                return "NULL";
            }

            return FormataDataHoraBD(dtDataHora, sTipoBancoDados);
        }

        public string FormataDataHoraBD_Aspas(DateTime dtDataHora, string sTipoBancoDados)
        {
            string sRetorno = FormataDataHoraBD(dtDataHora, sTipoBancoDados);

            if (!string.Equals(sRetorno, "NULL"))
                sRetorno = "'" + sRetorno + "'";

            return sRetorno;
        }

        public string FormataDataHoraBD(DateTime dtDataHora, string sTipoBancoDados)
        {
            if (dtDataHora == DateTime.MinValue)
                return "NULL";

            // The time comes from the value itself, so a date parsed without a time is written
            // with 00:00:00.
            return dtDataHora.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 
        /// Função para Formatar Tipo de String Data (dia/mês/ano) no padrão AAAAMMDD OK!
        /// 
        /// Parâmetro AAAAMMDD | MM/DD/AAAA | DDMMAAAA | HHMMSS 
        /// 
        /// </summary>
        /// <param name="sTipoFormatado"></param>
        /// <returns></returns>
        public string TipoFormatado(string sTipoFormatado)
        {
            // Turns a mask such as "DDMMYYYYHHMMSS" into a .NET format string by splitting it at
            // the first 'H'. In the date part D becomes d, m becomes M and Y becomes y; in the
            // time part h becomes H, M becomes m and S becomes s. The example gives
            // "ddMMyyyyHHmmss". A mask without 'H' is treated as date only, and one starting with
            // 'H' as time only.
            int iFoundPos = sTipoFormatado.IndexOf("H");

            string strNova = sTipoFormatado;
            string strHora = "";

            if (iFoundPos > 0)
            {
                strNova = sTipoFormatado.Substring(0, iFoundPos);
                strHora = sTipoFormatado.Substring(iFoundPos);
            }
            else if (iFoundPos == 0)
            {
                strNova = string.Empty;

                strHora = sTipoFormatado;
            }

            return strNova.Replace("D", "d").Replace("m", "M").Replace("Y", "y") +
                strHora.Replace("h", "H").Replace("M", "m").Replace("S", "s");
        }

        /// <summary>
        /// 
        /// Função para colocar Coringas para todos os caracteres que não são letras e números e
        /// espaço em branco no SQL OK!
        /// 
        /// </summary>
        /// <param name="sValor"></param>
        /// <returns></returns>
        public string StringSemCaracteresEspeciaisSQL(String sValor)
        {
            // Replaces single quotes, backquotes, double quotes and NUL characters with spaces so
            // the text can sit inside a quoted SQL literal. All other characters pass through
            // unchanged.
            return sValor.Replace("'", " ").Replace('`', ' ').Replace('"', ' ').Replace('\0', ' ');
        }

        /// <summary>
        /// 
        /// Função para Colocar a barra no final do nome do arquivo OK!
        /// 
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public string IncludeTrailingPathDelimiter(string sPath)
        {
            // Null gives an empty string. Other text is trimmed and gets one trailing separator,
            // unless it is empty or already ends with one.
            if (sPath == null)
                return string.Empty;

            sPath = sPath.Trim();

            if (sPath != string.Empty && !sPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                return (sPath + System.IO.Path.DirectorySeparatorChar.ToString());
            else
                return sPath;
        }
        #endregion Strings

        #region Tempo

        /// <summary>
        /// Whole milliseconds elapsed since dtInicio, measured against the local clock.
        /// </summary>
        public double Tempo_Milisegundos(DateTime dtInicio)
        {
            return Math.Truncate(DateTime.Now.Subtract(dtInicio).TotalMilliseconds);
        }

        /// <summary>
        /// Above 999 the count is grouped in thousands with '.', whatever the culture's group mark
        /// is: 12345 gives "12.345".
        /// </summary>
        public String Tempo_Milliseconds(DateTime dtInicio)
        {
            double dtMilliseconds = Math.Truncate(DateTime.Now.Subtract(dtInicio).TotalMilliseconds);

            if (dtMilliseconds > 999)
                return dtMilliseconds.ToString("#0,000").Replace(",", ".");
            else
                return dtMilliseconds.ToString("#0");
        }

        public double Tempo_Segundos(DateTime dtInicio)
        {
            return Math.Truncate(DateTime.Now.Subtract(dtInicio).TotalSeconds);
        }

        public double Tempo_Minutos(DateTime dtInicio)
        {
            return Math.Truncate(DateTime.Now.Subtract(dtInicio).TotalMinutes);
        }

        public string Tempo_Processamento(DateTime dtInicio)
        {
            return Tempo_Processamento(dtInicio, DateTime.Now);
        }

        /// <summary>
        /// Builds "HH hora(s) MM minuto(s) SS segundo(s)" text, padding each part to two digits and
        /// skipping parts that are zero, so 1h05m00s gives "01 hora 05 minutos ". TimeSpan.Hours
        /// leaves out whole days, so 25 hours prints as "01 hora". A span under one second gives an
        /// empty string.
        /// </summary>
        public string Tempo_Processamento(DateTime dtInicio, DateTime dtFim)
        {
            TimeSpan dtTime = dtFim.Subtract(dtInicio);

            string sRetorno = (dtTime.Hours > 0 ? dtTime.Hours.ToString().PadLeft(2, '0') + (dtTime.Hours == 1 ? " hora " : " horas ") : "");
            sRetorno += (dtTime.Minutes > 0 ? dtTime.Minutes.ToString().PadLeft(2, '0') + (dtTime.Minutes == 1 ? " minuto " : " minutos ") : "");
            sRetorno += (dtTime.Seconds > 0 ? dtTime.Seconds.ToString().PadLeft(2, '0') + (dtTime.Seconds == 1 ? " segundo" : " segundos") : "");

            return sRetorno;
        }

        #endregion Tempo

        #region Arquivos

        /// <summary>
        /// 
        /// Função para buscar a versão do aplicativo TIMEROS OK!
        /// 
        /// </summary>
        /// <param name="sAplicativo"></param>
        /// <returns></returns>
        public static string Versao_Aplicativo(string sAplicativo)
        {
            string sRetorno = string.Empty;

            _V1 = 0;

            try
            {
                Assembly o_assembly = Assembly.LoadFile(sAplicativo);
                AssemblyName oname = o_assembly.GetName();
                Version _Version = oname.Version;

                _V1 = _Version.Major;
                _V2 = _Version.Minor;
                _V3 = _Version.Build;
                _V4 = _Version.Revision;

                sRetorno = _V1 + "." + _V2 + "." + _V3 + "." + _V4;
            }
            catch
            {

            }

            return sRetorno;
        }

        /// <summary>
        /// 
        /// Função para buscar a Data de Criação do arquivo OK!
        /// 
        /// iTipoData => 0 Criação Arquivo
        /// iTipoData => 1 Última Modificação Arquivo
        /// iTipoData => 2 Último Acesso Arquivo
        /// iTipoData => 3 Criação Arquivo Formatada, YYYYMMDDHHMMSS
        /// 
        /// </summary>
        /// <param name="sAplicativo"></param>
        /// <returns></returns>
        public string Data_Arquivo(int iTipo_Data, string sAplicativo)
        {
            // iTipo_Data 0, 1 and 2 give creation, last write or last access time as "dd/MM/yyyy
            // HH:mm:ss". Value 3 gives creation time as "yyyyMMddHHmmss". Any other value, or an
            // exception, returns an empty string.
            string sRetorno = string.Empty;

            try
            {
                FileInfo fileInfo = new FileInfo(sAplicativo);

                switch (iTipo_Data)
                {
                    case 0:
                        sRetorno = fileInfo.CreationTime.ToString("dd/MM/yyyy HH:mm:ss");
                        break;
                    case 1:
                        sRetorno = fileInfo.LastWriteTime.ToString("dd/MM/yyyy HH:mm:ss");
                        break;
                    case 2:
                        sRetorno = fileInfo.LastAccessTime.ToString("dd/MM/yyyy HH:mm:ss");
                        break;
                    case 3:
                        sRetorno = fileInfo.CreationTime.ToString("yyyyMMddHHmmss");
                        break;
                }
            }
            catch
            {

            }

            return sRetorno;
        }

        #endregion

        #region Diversos
        /// <summary>
        /// 
        /// Calcula Numero Random no range sendo o primeiro e o último inclusos OK!
        /// Exemplo: Número Máximo 50 - Número Mínimo 0 (zero) < 0 a 50 >
        /// 
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public int RandomNumber(int min, int max)
        {
            // Random.Next treats its upper bound as exclusive, so max + 1 is passed; the sleep
            // spaces out the time-based seeds when calls come close together.
            Random random = new Random();
            Thread.Sleep(10);

            return random.Next(min, max + 1);
        }

        /// <summary>
        /// 
        /// Função para Retornar uma String com valor Aleatório
        /// 
        /// </summary>
        /// <param name="size">String de Tamanho Qualquer</param>
        /// <param name="iTipo">Tipo 0 = Alfabético, Tipo 1 = Numérico</param>
        /// <returns></returns>
        public string RandomString(int size, int iTipo)
        {
            // Builds size characters from the pool chosen by iTipo, with one Random shared by the
            // loop. It sleeps 2 ms per character and 10 ms at the end, so eight characters take at
            // least 26 ms.
            StringBuilder builder = new StringBuilder();
            Random random = new Random();
            for (int i = 0; i < size; i++)
            {
                Thread.Sleep(2);

                // The upper bound passed to Next is exclusive, so Length is given and every
                // character can be picked.
                if (iTipo == iALFABETICO)
                    builder.Append(Funcoes.sLetras.Substring((random.Next(0, Funcoes.sLetras.Length)), 1));
                else if (iTipo == iNUMERICO)
                    builder.Append(Funcoes.sNumeros.Substring((random.Next(0, Funcoes.sNumeros.Length)), 1));
                else
                    builder.Append((Funcoes.sLetras + Funcoes.sNumeros).Substring((random.Next(0, (Funcoes.sLetras + Funcoes.sNumeros).Length)), 1));
            }

            Thread.Sleep(10);

            return builder.ToString();
        }

        /// <summary>
        /// 
        /// Busca Valor; Enquanto passar por todas as posiões escapa.
        ///                             
        /// Parâmetros: 
        /// Label01.Text = Busca_Valor(new String(teste, 0, 5), 3); //Testador
        /// Label02.Text = Busca_Valor(ref iTesta, new String(teste, 0, 5), 3); //Testador
        /// sCampoConvenio = Busca_Valor(ref iPosicao, sLinha240, 20);
        /// 
        /// </summary>
        /// <param name="sPesquisa"></param>
        /// <param name="iTamanho"></param>
        /// <returns></returns>
        public string Busca_Valor(string sPesquisa, int iTamanho)
        {
            // Returns the first iTamanho characters, or the whole text if it is shorter:
            // ("ABCDEF", 3) gives "ABC".
            if (sPesquisa.Length < iTamanho)
                iTamanho = sPesquisa.Length;

            return sPesquisa.Substring(0, iTamanho);
        }

        /// <summary>
        /// Reads a fixed-width field at iPosicao_Inicial and moves the position past it, so
        /// successive calls walk through a record. Starting at position 0 on "ABCDEF" with size 2,
        /// the first call gives "AB" and position 2, and the next gives "CD" and position 4. A
        /// field that would run past the end returns iTamanho spaces and does not move the
        /// position.
        /// </summary>
        public string Busca_Valor(ref int iPosicao_Inicial, string sPesquisa, int iTamanho)
        {
            if (sPesquisa.Length < (iPosicao_Inicial + iTamanho))
                return string.Empty.PadLeft(iTamanho, ' ');

            string sValorBuscado = sPesquisa.Substring(iPosicao_Inicial, iTamanho);

            iPosicao_Inicial = iPosicao_Inicial + iTamanho;

            return sValorBuscado;
        }

        /// <summary>
        /// Reads a fixed-width numeric field like Busca_Valor and marks its decimal part with a
        /// comma. A field past the end of the text returns iTamanho zeros with no comma and leaves
        /// the position unchanged.
        /// </summary>
        public string Busca_Double(ref int iPosicao_Inicial, string sPesquisa, int iTamanho, byte iDecimais)
        {
            if (sPesquisa.Length < (iPosicao_Inicial + iTamanho))
                return string.Empty.PadLeft(iTamanho, '0');

            string sValorBuscado = sPesquisa.Substring(iPosicao_Inicial, iTamanho);

            // The last iDecimais digits become the decimal part, so with 2 "0001234" becomes
            // "00012,34". A field shorter than iDecimais characters makes Substring throw.
            sValorBuscado = sValorBuscado.Substring(0, sValorBuscado.Length - iDecimais) + "," + sValorBuscado.Substring(sValorBuscado.Length - iDecimais);

            iPosicao_Inicial = iPosicao_Inicial + iTamanho;

            return sValorBuscado;
        }

        /// <summary>
        /// 
        /// Função para formatar Data/Hora em função da máscara Formato; HHMMSS | YYYYMMDD | DDMMYYYY
        /// 
        /// </summary>
        /// <param name="sData_Hora"></param>
        /// <param name="sFormato"></param>
        /// <returns>Máscara de String gerada.</returns>
        public string Formata_Data_Hora(string sData_Hora, string sFormato)
        {
            // Turns a compact date or time into display text: "20240524" with "YYYYMMDD" gives
            // "24/05/2024", and "083005" with "HHMMSS" gives "08:30:05". Masks are case-sensitive
            // and an unknown mask returns an empty string. Text shorter than the mask returns
            // empty before any Substring call runs.
            if (sData_Hora.Length < sFormato.Length)
                return string.Empty;

            string sRetorno = string.Empty;

            if (string.Equals(sFormato, "YYYYMMDDHHMMSS"))
            {
                sRetorno = sData_Hora.Substring(6, 2) + "/" + sData_Hora.Substring(4, 2) + "/" + sData_Hora.Substring(0, 4) + " " +
                    sData_Hora.Substring(8, 2) + ":" + sData_Hora.Substring(10, 2) + ":" + sData_Hora.Substring(12, 2);
            }
            if (string.Equals(sFormato, "YYYYMMDD"))
            {
                sRetorno = sData_Hora.Substring(6, 2) + "/" + sData_Hora.Substring(4, 2) + "/" + sData_Hora.Substring(0, 4);
            }
            if (string.Equals(sFormato, "YYYY-MM-DD"))
            {
                sRetorno = sData_Hora.Substring(8, 2) + "/" + sData_Hora.Substring(5, 2) + "/" + sData_Hora.Substring(0, 4);
            }
            if (string.Equals(sFormato, "DDMMYYYY"))
            {
                sRetorno = sData_Hora.Substring(0, 2) + "/" + sData_Hora.Substring(2, 2) + "/" + sData_Hora.Substring(4, 4);
            }
            if (string.Equals(sFormato, "HHMMSS"))
            {
                sRetorno = sData_Hora.Substring(0, 2) + ":" + sData_Hora.Substring(2, 2) + ":" + sData_Hora.Substring(4, 2);
            }

            return sRetorno;
        }

        /// <summary>
        /// With the mask "YYYYMMDD" the input is read as day, month and year and reordered, so
        /// "24052024" gives 20240524, a number that sorts by date. Any other mask, or text shorter
        /// than the mask, gives 0.
        /// </summary>
        public int Formata_Data_Numerico(string sData, string sFormato)
        {
            if (sData.Length < sFormato.Length)
                return 0;

            string sRetorno = string.Empty;

            if (string.Equals(sFormato, "YYYYMMDD"))
            {
                sRetorno = sData.Substring(4, 4) + sData.Substring(2, 2) + sData.Substring(0, 2);
            }

            return StrToInt(sRetorno);
        }

        /// <summary>
        /// 
        /// Retorna o número da próxima Thread em Sequencial OK!
        /// Scheduler sendo configurado no Minitor será decidido o MINIMO e Máximo Threads!
        /// 
        /// </summary>
        /// <returns></returns>
        public int Seleciona_Numero_Thread(int iNumero_Thread)
        {
            // Returns the number after iNumero_Thread. When the input is outside the allowed
            // range, it restarts from the minimum: 5000 gives 5001, while 0, 70000 and 65535 each
            // give 4096. The lock serialises calls across all instances, though the result depends
            // only on the argument.
            lock (lockThread)
            {
                if (iNumero_Thread < iMINIMO_THREAD || iNumero_Thread > iMAXIMO_THREAD)
                    iNumero_Thread = iMINIMO_THREAD;

                iNumero_Thread++;

                return iNumero_Thread;
            }
        }

        /// <summary>
        /// 
        /// Conteúdo do Arquivo de Configurações
        /// 
        /// </summary>
        /// <param name="sNomeArquivo"></param>
        /// <param name="sArquivo_Configuracoes"></param>
        public static void Conteudo_Arquivo_Configuracoes(string sNomeArquivo, string sArquivo_Configuracoes, string sDiretorio)
        {
            // Opens the configuration file for exclusive reading and decodes it with the default
            // code page, ending each line with CRLF. The text is passed to GravaLog.GravarLog with
            // sNomeArquivo and sDiretorio. If the file cannot be opened, the method returns
            // without logging; a read error keeps the lines read so far.
            FileStream oF;

            try
            {
                oF = new FileStream(sArquivo_Configuracoes, FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch
            {
                return;
            }

            StreamReader sr_Stream;

            try
            {
                sr_Stream = new StreamReader(oF, Encoding.GetEncoding(sEncoding_Padrao[0]));
            }
            catch
            {
                return;
            }

            String sLinha = string.Empty;
            try
            {
                // Peek returns -1 at the end of the stream, so the loop stops after the last line.
                while (sr_Stream.Peek() > -1)
                {
                    sLinha += sr_Stream.ReadLine() + "\r\n";

                }
            }
            catch
            {
            }

            GravaLog oFileLog = new GravaLog();
            oFileLog.GravarLog(sNomeArquivo, sLinha, true, true, string.Empty, sDiretorio);

            //Close the file
            sr_Stream.Close();
            sr_Stream.Dispose();
            oF.Close();
            oF.Dispose();
        }

        /// <summary>
        /// 
        /// Função Para buscar a string "O estado atual da conexão é fechada."; 
        /// Acontece quando a Sessão Expira e aparece esse erro, aí o sistema deve reabrir a Conexão de Banco de Dados!
        /// 
        /// </summary>
        /// <param name="sMensagem_Erro"></param>
        /// <returns>Verdadeiro se conexão fechada.</returns>
        public bool Conexao_Fechada(string sMensagem_Erro)
        {
            // Detects the closed-connection error by matching the upper-cased message against the
            // Portuguese text, so the same error in another language returns false.
            return (sMensagem_Erro.ToUpper().Contains("O ESTADO ATUAL DA CONEXÃO É FECHADA"));
        }

        /// <summary>
        /// 
        /// Destroi os itens da Lista OK!
        /// 
        /// </summary>
        /// <param name="oLista"></param>
        public void ListFree(List<GalleTra.ConexaoBD> oLista)
        {
            // Disposes every connection, then empties the list so no disposed object stays
            // reachable through it.
            for (int i = 0; i < oLista.Count; i++)
                oLista[i].Dispose();

            oLista.Clear();
        }

        #region Dados Recebidos

        public Dados_Recebidos BuscaDados_Recebidos(List<Dados_Recebidos> oListaDados_Recebidos)
        {
            return BuscaDados_Recebidos(oListaDados_Recebidos, string.Empty);
        }

        /// <summary>
        /// With an empty name the first item is returned; otherwise the first item whose Nome
        /// matches ignoring case. Returns null for an empty list or when nothing matches.
        /// </summary>
        public Dados_Recebidos BuscaDados_Recebidos(List<Dados_Recebidos> oListaDados_Recebidos, string sNome)
        {
            Dados_Recebidos oDados_Recebidos;
            for (int iCount = 0; iCount < oListaDados_Recebidos.Count; ++iCount)
            {
                oDados_Recebidos = oListaDados_Recebidos[iCount];

                if (sNome == string.Empty)
                    return oDados_Recebidos;

                if (string.Equals(sNome, oDados_Recebidos.Nome, StringComparison.OrdinalIgnoreCase))
                    return oDados_Recebidos;
            }

            return null;
        }

        /// <summary>
        /// Adds the item without checking for an existing name, so duplicates are possible; lookup
        /// and deletion then act on the first of them.
        /// </summary>
        public Dados_Recebidos AdicionaDados_Recebidos(List<Dados_Recebidos> oListaDados_Recebidos, string sNome)
        {
            Dados_Recebidos oDados_Recebidos = new Dados_Recebidos(sNome);
            oDados_Recebidos.Nome = sNome;

            oListaDados_Recebidos.Add(oDados_Recebidos);

            return oDados_Recebidos;
        }

        /// <summary>
        /// Removes and disposes the first item with a matching name and returns 0, or returns -1
        /// when none matches.
        /// </summary>
        public int ExcluiDados_Recebidos(List<Dados_Recebidos> oListaDados_Recebidos, string sNome)
        {
            Dados_Recebidos oDados_Recebidos;
            for (int iCount = 0; iCount < oListaDados_Recebidos.Count; ++iCount)
            {
                oDados_Recebidos = oListaDados_Recebidos[iCount];

                if (string.Equals(sNome, oDados_Recebidos.Nome, StringComparison.OrdinalIgnoreCase))
                {
                    oListaDados_Recebidos.RemoveAt(iCount);
                    oDados_Recebidos.Dispose();

                    return 0;
                }
            }

            return -1;
        }

        public void ListFree(List<Dados_Recebidos> oLista)
        {
            for (int i = 0; i < oLista.Count; i++)
                oLista[i].Dispose();

            oLista.Clear();
        }
        #endregion Dados Recebidos

        /// <summary>
        /// 
        /// Verifica se existe arquivo e retorna o tamanho em bytes!
        /// Gera retorno -1 para emitir erro
        /// 
        /// </summary>
        /// <param name="sArquivo"></param>
        /// <param name="sMensagem"></param>
        /// <returns></returns>
        public double Tamanho_Bytes_Arquivo(string sArquivo, ref string sMensagem)
        {
            // An existing file returns its length, 0 for an empty file, with an empty message. A
            // missing file returns -1 and fills sMensagem.
            sMensagem = string.Empty;
            FileInfo oFileInfo = new FileInfo(sArquivo);
            if (!oFileInfo.Exists)
            {
                sMensagem = @"Arquivo com tamanho zerado: " + sArquivo;
                return -1;
            }

            return oFileInfo.Length;
        }

        /// <summary>
        /// 
        /// Carrega Combo de Bancos de Dados
        /// 
        /// </summary>
        /// <param name="oLista"></param>
        public static void Bancos_Validos(ComboBox oLista)
        {
            //Carga no Combo Tipo Banco de Dados...
            oLista.Items.Clear();

            // The combo is cleared first, so reloading it does not duplicate items; items keep the
            // order of the array.
            for (int iCount = 0; iCount < aTipo_Bancos.Length; iCount++)
            {
                oLista.Items.Add(aTipo_Bancos[iCount]);
            }
        }

        /// <summary>
        /// 
        /// Carrega Combo de MID
        /// 
        /// </summary>
        /// <param name="oLista"></param>
        public static void MID_Validos(ComboBox oLista)
        {
            //Carga no Combo MID's...
            oLista.Items.Clear();

            for (int iCount = 0; iCount < aTipo_MID.Length; iCount++)
            {
                oLista.Items.Add(aTipo_MID[iCount]);
            }
        }

        /// <summary>
        /// 
        /// Monta Estrutura na Memória.
        /// 
        /// </summary>
        /// <param name="iListaConexoesBDCount"></param>
        /// <param name="oIni"></param>
        /// <param name="oListaConexoesBD"></param>
        public void Monta_Conexoes_Ini(int iListaConexoesBDCount, IniReader oIni, List<ConexaoBD> oListaConexoesBD)
        {
            // Reads iListaConexoesBDCount connections from the sections CONEXAOBD_1, CONEXAOBD_2
            // and so on, appends them to the list, then sorts the whole list by Nome.
            // Salva_Conexoes_Ini numbers sections by list position, so saving after this sort
            // renumbers the sections in name order.
            ConexaoBD oConexaoBD;

            for (int iCount = 0; iCount < iListaConexoesBDCount; iCount++)
            {
                oConexaoBD = new GalleTra.ConexaoBD(string.Empty);
                oConexaoBD.ConnectionString = string.Empty;

                oConexaoBD.ReadIni(oIni, "CONEXAOBD_" + (iCount + 1));

                oListaConexoesBD.Add(oConexaoBD);
            }

            // The comparison uses String.CompareTo, so the order follows the current culture
            // rather than ordinal character codes.
            if (oListaConexoesBD.Count > 0)
                oListaConexoesBD.Sort(delegate(ConexaoBD ConexaoBD1, ConexaoBD ConexaoBD2) { return (ConexaoBD1.Nome.CompareTo(ConexaoBD2.Nome)); });
        }

        /// <summary>
        /// 
        /// Grava Arquivo *.ini
        /// 
        /// </summary>
        /// <param name="oListaConexoesBD"></param>
        public void Salva_Conexoes_Ini(IniReader oIni, List<ConexaoBD> oListaConexoesBD)
        {
            // Writes each connection to the section named after its one-based position, so item 0
            // goes to CONEXAOBD_1. Sections numbered beyond the list's count are not written by
            // this loop.
            for (int iCount = 0; iCount < oListaConexoesBD.Count; iCount++)
            {
                oListaConexoesBD[iCount].WriteIni(oIni, "CONEXAOBD_" + (iCount + 1));
            }
        }

        /// <summary>
        /// 
        /// Busca 1º Conexão da Lista!
        /// 
        /// </summary>
        /// <param name="oListaConexoesBD"></param>
        /// <returns></returns>
        public ConexaoBD BuscaConexaoBD(List<ConexaoBD> oListaConexoesBD)
        {
            return (BuscaConexaoBD(oListaConexoesBD, string.Empty));
        }

        /// <summary>
        /// 
        /// Busca determinada Conexão da Lista!
        /// 
        /// </summary>
        /// <param name="oListaConexoesBD"></param>
        /// <param name="sConexaoBD"></param>
        /// <returns></returns>
        public ConexaoBD BuscaConexaoBD(List<ConexaoBD> oListaConexoesBD, string sConexaoBD)
        {
            // Follows the lookup rule of BuscaDados_Recebidos: an empty name returns the first
            // connection; otherwise the first Nome matching ignoring case, or null.
            for (int iCount = 0; iCount < oListaConexoesBD.Count; iCount++)
            {
                if (sConexaoBD == string.Empty)
                    return oListaConexoesBD[iCount];

                if (string.Equals(sConexaoBD, oListaConexoesBD[iCount].Nome, StringComparison.OrdinalIgnoreCase))
                    return oListaConexoesBD[iCount];
            }

            return null;
        }

        /// <summary>
        /// 
        /// Adiciona Conexão
        /// 
        /// </summary>
        /// <param name="oListaConexoesBD"></param>
        /// <param name="sConexaoBD"></param>
        public void AdicionaConexaoBD(List<ConexaoBD> oListaConexoesBD, string sConexaoBD)
        {
            // Adds a connection named sConexaoBD with no duplicate check and no sort. Its place in
            // the list sets its section number in Salva_Conexoes_Ini.
            ConexaoBD oConexaoBD = new GalleTra.ConexaoBD(sConexaoBD);
            oConexaoBD.Nome = sConexaoBD;

            oListaConexoesBD.Add(oConexaoBD);
        }

        /// <summary>
        /// 
        /// Exclui Conexão 
        /// 
        /// </summary>
        /// <param name="oListaConexoesBD"></param>
        /// <param name="sConexaoBD"></param>
        /// <returns></returns>
        public int ExcluiConexaoBD(List<ConexaoBD> oListaConexoesBD, string sConexaoBD)
        {
            // Removes and disposes the first connection whose name matches ignoring case. Returns
            // 0 when one was removed, -1 when none was found.
            ConexaoBD oConexaoBD;
            for (int iCount = 0; iCount < oListaConexoesBD.Count; ++iCount)
            {
                oConexaoBD = oListaConexoesBD[iCount];

                if (string.Equals(sConexaoBD, oConexaoBD.Nome, StringComparison.OrdinalIgnoreCase))
                {
                    oListaConexoesBD.RemoveAt(iCount);
                    oConexaoBD.Dispose();

                    return 0;
                }
            }

            return -1;
        }

        /// <summary>
        /// 
        /// Retona Diretório da Raiz da Aplicação OK!
        /// 
        /// </summary>
        /// <returns></returns>
        public string Diretorio_Aplicacao()
        {
            // Folder of the running assembly with a trailing separator, such as "C:\App\bin\".
            return IncludeTrailingPathDelimiter(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        }

        /// <summary>
        /// An executable in "C:\App\bin" gives "C:\App\".
        /// </summary>
        public string Diretorio_Padrao()
        {
            // Takes the parent of the executable folder by cutting at the last separator, then
            // adds the trailing separator.
            return IncludeTrailingPathDelimiter(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).Substring(0, System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).LastIndexOf(System.IO.Path.DirectorySeparatorChar)));
        }

        /// <summary>
        /// 
        /// Cria Diretórios Padrão OK!
        /// 
        /// </summary>
        /// <param name="sDiretorio"></param>
        /// <param name="sDiretorio_Base"></param>
        public void Criacao_Diretorios_Padrao(ref string sDiretorio, string sDiretorio_Base, string sTipo, bool bOKErro, string sOKErro, bool bData)
        {
            // Makes sure the base directory exists and sets sDiretorio to it. When bOKErro is set,
            // it appends sOKErro and, if bData is set, today's yyyyMMdd folder, creates them and
            // returns that path in sDiretorio. For example, base "C:\Logs\" with "OK" gives
            // "C:\Logs\OK\20240524\". The base is joined without adding a separator, so it must
            // already end with one. A blank base, or a directory that still does not exist after
            // creation, raises an exception.
            if (sDiretorio_Base.Trim() == string.Empty)
                throw new Exception("Diretório" + sTipo + " não informado");

            sDiretorio = sDiretorio_Base;

            if (!Directory.Exists(sDiretorio))
                Directory.CreateDirectory(sDiretorio);

            if (!Directory.Exists(sDiretorio_Base))
                throw new Exception("Diretório" + sTipo + " não pode ser criado " + sDiretorio_Base);

            if (bOKErro)
            {
                sDiretorio = sDiretorio_Base + IncludeTrailingPathDelimiter(sOKErro);
                if (bData)
                    sDiretorio = sDiretorio + IncludeTrailingPathDelimiter(DateTime.Today.ToString("yyyyMMdd"));

                if (!Directory.Exists(sDiretorio))
                    Directory.CreateDirectory(sDiretorio);

                if (!Directory.Exists(sDiretorio))
                    throw new Exception("Diretório" + sTipo + " OK/Erro/Data não pode ser criado" + sDiretorio);
            }
        }

        /// <summary>
        /// 
        /// Retorno o Nome Host do Computador OK!
        /// 
        /// </summary>
        /// <returns></returns>
        public string Nome_Computador()
        {
            // Returns the DNS host name, or an empty string if the lookup throws.
            try
            {
                return System.Net.Dns.GetHostName();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 
        /// Para Buscar o IP da Máquina OK!
        /// 
        /// </summary>
        /// <returns></returns>
        public string IP_Maquina()
        {
            try
            {
                System.Net.IPAddress[] Endereco = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
                if (StrToDouble((Endereco[0].ToString()).Replace(".", "")) == 0)
                    return Endereco[1].ToString();
                else
                    return Endereco[0].ToString();
            }
            catch
            {
                return "";
            }
        }

        public string Dominio_Usuario()
        {
            try
            {
                return System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 
        /// Determina se erro é tratável na aplicação.
        /// 
        /// </summary>
        /// <param name="sMensagem"></param>
        /// <returns></returns>
        public bool Erro_Tratado_Reprocessar(string sMensagem, ref int iNumeroTentativas)
        {
            // Only the closed-reader message counts as retryable, and it must appear in upper case
            // because Contains is case-sensitive. In that case iNumeroTentativas goes up by one
            // and the method returns true. Empty or other messages return false and leave the
            // counter unchanged.
            if (string.Equals(sMensagem, string.Empty))
                return false;

            if (sMensagem.Contains("INVALID ATTEMPT TO CALL READ WHEN READER IS CLOSED."))
            {
                iNumeroTentativas = iNumeroTentativas + 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 
        /// PT CULTURE INFO...
        /// 
        /// </summary>
        /// <returns></returns>
        public static CultureInfo Culture_ptBR()
        {
            return (new System.Globalization.CultureInfo("pt-BR"));
        }

        #region Horário de Processamento
        /// <summary>
        /// Starts with no window and both bounds set to the current HHmm. The window is used only
        /// when bUsa_Horario_Thread is set and both times parse, so "08:00" and "18:30" become 800
        /// and 1830.
        /// </summary>
        public void Monta_Horario_Processamento(bool bUsa_Horario_Thread, string sHora_Inicial, string sHora_Final,
            ref bool bUsa_Horario, ref int iHorario_Inicial, ref int iHorario_Final)
        {
            bUsa_Horario = false;
            iHorario_Inicial = StrToInt(DateTime.Now.ToString("HHmm"));
            iHorario_Final = StrToInt(DateTime.Now.ToString("HHmm"));

            // Each time string is placed inside a DateTime format pattern, so its digits are
            // copied literally and ':' becomes the culture's time separator. StrToDateTime then
            // parses the resulting "dd/MM/yyyy HH:mm:00" text to check that the time is valid.
            if (bUsa_Horario_Thread && StrToDateTime(DateTime.Today.ToString("dd/MM/yyyy " + sHora_Inicial + ":00")) != DateTime.MinValue &&
                StrToDateTime(DateTime.Today.ToString("dd/MM/yyyy " + sHora_Final + ":00")) != DateTime.MinValue)
            {
                iHorario_Inicial = StrToInt(sHora_Inicial.Replace(":", string.Empty));
                iHorario_Final = StrToInt(sHora_Final.Replace(":", string.Empty));
                bUsa_Horario = true;
            }
        }

        /// <summary>
        /// Returns true when processing may run, which is always the case without a window. When
        /// start is below end, the current time must lie within [start, end]: 800 to 1830 allows
        /// 1200 but not 1900. Otherwise the window crosses midnight: 2200 to 600 stops only
        /// strictly between 600 and 2200, so 300 runs and 1200 does not. Equal bounds never stop
        /// processing.
        /// </summary>
        public bool Testa_Horario_Processamento(bool bUsa_Horario, int iHorario_Inicial, int iHorario_Final)
        {
            int iHoraAtual = StrToInt(DateTime.Now.ToString("HHmm"));
            bool bSaiProcessamento = false;

            if (bUsa_Horario)
            {
                if (iHorario_Inicial < iHorario_Final)
                {
                    if (iHorario_Inicial > iHoraAtual || iHorario_Final < iHoraAtual)
                    {
                        bSaiProcessamento = true;
                    }
                }
                else
                {
                    if (iHoraAtual > iHorario_Final && iHoraAtual < iHorario_Inicial)
                    {
                        bSaiProcessamento = true;
                    }
                }
            }

            //Se saiu da refência para processar, fica inativo Thread... Isso vai ficar rodando dentro do 
            //DO/WHILE principal do timeros...
            if (bSaiProcessamento)
                return false;

            return true;
        }
        #endregion Horário de Processamento

        #region Manipular Decimais OK!

        /// <summary>
        /// Rounds half up by adding half a unit of the last kept place, then truncating. 2.345 to 2
        /// places becomes 2.35000012 after the nudge, 235.000012 when scaled, and 2.35 after
        /// truncation.
        /// </summary>
        public double Double_Round(double crValor, int iDecimais)
        {
            return (Double_Truncate(0.5 / Math.Pow(10, iDecimais), crValor, iDecimais));
        }

        public double Double_Truncate(double crValor, int iDecimais)
        {
            return Double_Truncate(0, crValor, iDecimais);
        }

        /// <summary>
        /// The small constant lifts values stored just below their decimal form. 0.29 * 100 is
        /// 28.999999999999996 in binary floating point; with the nudge it scales to 29.000012 and
        /// truncates to 0.29. A value less than 0.00000012 below the next cut point also moves past
        /// it.
        /// </summary>
        public double Double_Truncate(double Help, double crValor, int iDecimais)
        {
            crValor = crValor + 0.0000001200; //Adiciona uma constante para corrigir a Imprecisão de Ponto Flutuante
            return Math.Truncate((crValor + Help) * Math.Pow(10, iDecimais)) / Math.Pow(10, iDecimais);
        }
        #endregion Manipular Decimais OK!

        #region HexToByte / ByteToHex
        /// <summary>
        /// Writes two lower-case hex digits per byte, in array order: {0x0A, 0xFF} gives "0aff",
        /// and an empty array gives "".
        /// </summary>
        public string ByteToHex(byte[] bytes)
        {
            string hex = string.Empty;
            foreach (byte item in bytes)
            {
                hex += item.ToString("x2");
            }
            return hex;
        }

        /// <summary>
        /// Reads hex pairs from the start of the text: "0aff" gives {10, 255}. An odd final
        /// character is ignored, and a pair that is not hex throws FormatException.
        /// </summary>
        public byte[] HexToByte(string dados)
        {

            int NumberChars = dados.Length / 2;

            byte[] bytes = new byte[NumberChars];

            for (int i = 0; i < NumberChars; i++)
            {
                string h = dados.Substring(i * 2, 2);
                bytes[i] = byte.Parse(h, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
            }

            return bytes;
        }
        #endregion

        #region Valida E-mail
        public bool Valida_Email(string sEmail)
        {
            if (string.IsNullOrEmpty(sEmail))
                return false;
            Regex rg;
            rg = new Regex(@"^[A-Za-z0-9](([_\.\-]?[a-zA-Z0-9]+)*)@([A-Za-z0-9]+)(([\.\-]?[a-zA-Z0-9]+)*)\.([A-Za-z]{2,})$");
            return (rg.IsMatch(sEmail));
        }
        #endregion Valida E-mail

        #region Somente Numeros
        /// <summary>
        /// Keeps only the ASCII digits 0 to 9, in their original order: "12.345-6" gives "123456".
        /// Null or empty text gives "".
        /// </summary>
        public string Somente_Numeros(string svalor)
        {
            if (svalor == null || svalor == string.Empty)
                return "";

            //Foi feita essa mudança por causa do numero 0 que não aparecia na sValor
            StringBuilder sValor = new StringBuilder();

            char cChar;
            for (int i = 0; i < svalor.Length; ++i)
            {
                cChar = Convert.ToChar(svalor.Substring(i, 1));

                if (caracter_no_array(sNumeros, cChar))
                    sValor.Append(cChar);
            }

            return sValor.ToString();
        }
        #endregion Somente Numeros

        /// <summary>
        /// 
        /// Verifica se só existe uma instância rodando da Aplicação.
        /// 
        /// </summary>
        /// <param name="sApplication"></param>
        /// <returns></returns>
        public static bool IsSingleInstance(string sApplication)
        {
            // Builds a mutex name from the executable's folder and sApplication, removing colons,
            // backslashes and spaces: "C:\Apps\My Tool" plus "Svc" gives "CAppsMyToolSvc". If a
            // mutex with that name already exists, the method returns false. Otherwise it creates
            // the mutex as owned and keeps it in the static field, returning true once the wait
            // succeeds within three seconds.
            string sMutexName = (System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + sApplication).Replace(":", "").Replace("\\", "").Replace(" ", "");

            try
            {
                // OpenExisting throws when no mutex of that name exists; that exception is the
                // signal to create one below.
                Mutex.OpenExisting(sMutexName);
                return false;
            }
            catch
            {

            }

            mutex = new Mutex(true, sMutexName);

            // If another process created the mutex between the check and the constructor, the
            // constructor does not grant ownership, so WaitOne waits up to three seconds for it.
            if (!mutex.WaitOne(TimeSpan.FromSeconds(3), false))
            {
                mutex.ReleaseMutex();
                return false;
            }

            return true;
        }

        /// <summary>
        /// <c>RemoveAccents</c> remove all accents.
        /// </summary>
        /// <param name="text">The text.</param>
        public string RemoveAccents(string text)
        {
            // Decomposes the text to Unicode form D and drops the combining marks, so "ação"
            // becomes "acao". Characters with no decomposition pass through unchanged.
            if (string.IsNullOrEmpty(text))
                return "";

            StringBuilder sbReturn = new StringBuilder();
            char[] arrayText = text.Normalize(NormalizationForm.FormD).ToCharArray();
            foreach (char letter in arrayText)
                if (CharUnicodeInfo.GetUnicodeCategory(letter) != UnicodeCategory.NonSpacingMark)
                    sbReturn.Append(letter);

            return sbReturn.ToString();
        }

        /// <summary>
        /// 
        /// Busca Objeto dentro de Containers ( Panel / TabPage ). 
        /// 
        /// </summary>
        /// <param name="Container"></param>
        /// <param name="sNome"></param>
        /// <returns></returns>
        public Control Busca_Objetos(Control Container, string sNome)
        {
            // Depth-first search of nested controls for a Label or TabPage with the given name,
            // returning the first one found. Other control types are searched into but never
            // matched. Any exception ends the search with null.
            try
            {
                foreach (Control item in Container.Controls)
                {
                    if (item.GetType() == typeof(Label))
                    {
                        if (item.Name == sNome)
                            return item;
                    }

                    if (item.GetType() == typeof(TabPage))
                    {
                        if (item.Name == sNome)
                            return item;
                    }

                    if (item.Controls.Count > 0)
                    {
                        Control returnvalue = Busca_Objetos(item, sNome);
                        if (returnvalue != null)
                            return returnvalue;
                    }
                }
            }
            catch
            {

            }

            return null;
        }

        /// <summary>
        /// 
        /// Função para Alterar o valor de tela.
        /// 
        /// </summary>
        /// <param name="Container"></param>
        /// <param name="sNome"></param>
        /// <param name="sNovo_Conteudo"></param>
        /// <param name="oCor"></param>
        /// <returns></returns>
        public bool Alterar_Valor(Control Container, string sNome, string sNovo_Conteudo, Color oCor, bool bVisible = true)
        {
            // Depth-first search for the first Label named sNome. Its Text, Visible and ForeColor
            // are set through SetControlPropertyValue, so the call works from worker threads.
            // Returns true when a label was updated, and false when none matched or an exception
            // occurred.
            try
            {
                foreach (Control item in Container.Controls)
                {
                    if (item.GetType() == typeof(Label))
                    {
                        if (item.Name == sNome)
                        {
                            SetControlPropertyValue(item, "Text", sNovo_Conteudo);
                            SetControlPropertyValue(item, "Visible", bVisible);
                            SetControlPropertyValue(item, "ForeColor", oCor);
                            return true;
                        }
                    }

                    if (item.Controls.Count > 0)
                    {
                        bool returnvalue = Alterar_Valor(item, sNome, sNovo_Conteudo, oCor, bVisible);
                        if (returnvalue)
                            return true;
                    }
                }
            }
            catch
            {

            }

            return false;
        }


        /// <summary>
        /// Matches the signature of SetControlPropertyValue, so Control.Invoke can dispatch the
        /// same call again.
        /// </summary>
        private delegate void SetControlValueCallback(Control oControl, string propName, object propValue);

        /// <summary>
        /// On a thread other than the control's, the call is sent synchronously to the control's
        /// thread with Invoke. On the control's thread, reflection sets every public property whose
        /// name matches propName ignoring case. An unknown name sets nothing, and a value of the
        /// wrong type makes SetValue throw.
        /// </summary>
        private void SetControlPropertyValue(Control oControl, string propName, object propValue)
        {
            if (oControl.InvokeRequired)
            {
                SetControlValueCallback d = new SetControlValueCallback(SetControlPropertyValue);
                oControl.Invoke(d, new object[] { oControl, propName, propValue });
            }
            else
            {
                Type t = oControl.GetType();
                PropertyInfo[] props = t.GetProperties();

                foreach (PropertyInfo p in props)
                {
                    if (p.Name.ToUpper() == propName.ToUpper())
                    {
                        p.SetValue(oControl, propValue, null);
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// Clone de Classe com Genérico.
        /// Necessita Biblioteca Newtonsoft.Json 
        /// 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public T CloneClass<T>(T obj)
        {
            // Activator needs a public parameterless constructor on T, even though the JSON copy
            // below replaces this instance.
            T objClone = (T)Activator.CreateInstance(typeof(T));

            // The copy is a JSON round trip through Newtonsoft.Json. Only members that serializer
            // writes and reads are carried over, and nested objects become new instances rather
            // than shared references.
            string sValue = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
            objClone = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(sValue);

            return objClone;
        }
        /// <summary>
        /// ("12345", 2) gives "45"; ("12", 5) gives "".
        /// </summary>
        public string Right(string value, int length)
        {
            // Unlike strRight, a length greater than the text returns an empty string, not the
            // whole text.
            return value.Length >= length ? value.Substring(value.Length - length) : "";
        }

        /// <summary>
        /// Appends the timeout fragments to this instance's suppression list. Calling it twice adds
        /// them twice, which only adds comparisons in GerarLog.
        /// </summary>
        public void ErrosNaoGerarLog()
        {
            lstNaoGerarLogErro.Add("The wait operation timed out");
            lstNaoGerarLogErro.Add("The operation has timed out");
            lstNaoGerarLogErro.Add("O tempo limite");
        }
        /// <summary>
        /// Returns false when the IsNullOrEmpty extension flags the message, or when it contains
        /// any listed fragment; the match is case-sensitive and blank entries are skipped.
        /// Otherwise returns true, meaning the error should be logged.
        /// </summary>
        public bool GerarLog(string sMensagem)
        {
            if (sMensagem.IsNullOrEmpty())
                return false;
            foreach (string str in lstNaoGerarLogErro)
            {
                if (string.IsNullOrEmpty(str))
                    continue;
                if (sMensagem.Contains(str))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Turns a web exception into a readable message. The response body is read and stripped of
        /// double quotes. The first matching marker pair is passed to Extract: ErrorMessage with
        /// IsDomainException, ExceptionMessage with ExceptionType, or the Message element of a
        /// fault. An HTML page is discarded, and if nothing usable remains the exception's own
        /// Message is returned.
        /// </summary>
        public string TrataErro(System.Net.WebException webException)
        {
            string sRetorno = string.Empty;

            //Trata se o erro não for vazio
            if (!webException.Response.IsNullOrEmpty())
            {
                //Converte o erro em uma string
                using (var reader = new StreamReader(webException.Response.GetResponseStream()))
                {
                    sRetorno = reader.ReadToEnd();
                }

                // Removing the quotes turns JSON such as "ErrorMessage":"x" into ErrorMessage:x,
                // the form the markers below search for.
                sRetorno = sRetorno.Replace("\"", string.Empty);

                //Verifica a existência de erros de regra e exceções dentro do erro...
                if (sRetorno.Contains("ErrorMessage:"))
                {
                    sRetorno = sRetorno.Extract("ErrorMessage:", ",IsDomainException");
                }
                else if (sRetorno.Contains("ExceptionMessage:"))
                {
                    sRetorno = sRetorno.Extract("ExceptionMessage:", ",ExceptionType");
                }
                else if (sRetorno.Contains("<Fault"))
                {
                    sRetorno = sRetorno.Extract("<Message>", "</Message>");
                }
                else if (sRetorno.ToLower().Contains("<html>"))
                {
                    sRetorno = null;
                }
            }

            return (sRetorno.IsNullOrEmpty() ? webException.Message : sRetorno);
        }
        #endregion Diversos
    }
}
