using System;

namespace Beltaro.Tools
{
    /// <summary>
    /// Métodos de extensão usados por Funcoes (GerarLog e TrataErro).
    /// </summary>
    public static class Extensoes
    {
        /// <summary>
        /// Nulo, ou um objeto cujo texto é vazio (um texto vazio também).
        /// </summary>
        public static bool IsNullOrEmpty(this object oValor)
        {
            return oValor == null || string.IsNullOrEmpty(oValor.ToString());
        }

        /// <summary>
        /// Texto entre a primeira ocorrência de sInicio e a próxima de sFim depois dela; "" quando
        /// uma das duas falta.
        /// </summary>
        public static string Extract(this string sValor, string sInicio, string sFim)
        {
            int iInicio = sValor.IndexOf(sInicio, StringComparison.Ordinal);
            if (iInicio < 0)
                return string.Empty;

            iInicio += sInicio.Length;
            int iFim = sValor.IndexOf(sFim, iInicio, StringComparison.Ordinal);
            if (iFim < 0)
                return string.Empty;

            return sValor.Substring(iInicio, iFim - iInicio);
        }
    }
}
