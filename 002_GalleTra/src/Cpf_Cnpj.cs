using System;

namespace GalleTra
{
    /// <summary>
    /// Validates and formats Brazilian CPF (11 digits) and CNPJ (14 digits) with mod-11 check
    /// digits, after keeping only the digits.
    /// </summary>
    public  sealed class Cpf_Cnpj
    {
        Funcoes funcoes = new Funcoes();
        
        /// <summary>
        /// Formata o valor como CPF ou CNPJ, conforme o número for válido
        /// </summary>
        /// <param name="strCNPJCpf"></param>
        /// <returns></returns>
        public string Formata_CNPJCPF(string strCNPJCpf)
        {
            string sRetorno = funcoes.Somente_Numeros(strCNPJCpf);

            // Up to 11 digits are tried as CPF first. On failure they fall through to CNPJ, which
            // pads to 14 digits. If both fail, the input is returned unchanged.
            if (sRetorno.Length <= 11)
                if (CpfValidate(sRetorno))
                {
                    return FormataCPF (sRetorno);
                }

            if (CnpjValidate(sRetorno))
            {
                return FormataCNPJ (sRetorno);
            }
            else 
                return strCNPJCpf;
        }
        /// <summary>
        /// Formata uma string para o formato de CNPJ
        /// </summary>
        /// <param name="sCNPJ"></param>
        /// <returns></returns>
        public string FormataCNPJ(string sCNPJ)
        {
            // PadLeft restores lost leading zeros: "191" becomes "00000000000191" and then
            // "00.000.000/0001-91".
            sCNPJ = sCNPJ.PadLeft(14, '0');
            return sCNPJ.Substring(0, 2) + "." + sCNPJ.Substring(2, 3) + "." + sCNPJ.Substring(5, 3) + "/" + sCNPJ.Substring(8, 4) + "-" + sCNPJ.Substring(12, 2);
        }

        /// <summary>
        /// Formata uma string para o formato de CPF
        /// </summary>
        /// <param name="sCPF"></param>
        /// <returns></returns>
        public string FormataCPF(string sCPF)
        {
            sCPF = sCPF.PadLeft(11, '0');
            return sCPF.Substring(0, 3) + "." + sCPF.Substring(3, 3) + "." + sCPF.Substring(6, 3) + "-" + sCPF.Substring(9, 2);
        }

        /// <summary>
        /// Valida se o valor passado é CPF ou CNPJ e se e valido
        /// </summary>
        /// <param name="strCpfCnpj"></param>
        /// <returns></returns>
        public bool CpfCnpjValidate(string strCpfCnpj)
        {

            string sVerificacao = funcoes.Somente_Numeros(strCpfCnpj);

            if (sVerificacao.Length <= 11)
                if (CpfValidate(sVerificacao))
                    return true;

            if (CnpjValidate(sVerificacao))
                return true;

            return false;
           

        }
        /// <summary>
        /// Valida se o valor passado é CPF
        /// </summary>
        /// <param name="strCpf"></param>
        /// <returns></returns>
        public bool CpfValidate(string strCpf)
        {
            string cpf = funcoes.Somente_Numeros(strCpf).PadLeft(11, '0');

            // Só zeros, como num campo vazio, ou dígitos a mais não formam um CPF
            if (cpf.Trim('0') == String.Empty || cpf.Length > 11)
                return false;

            int soma = 0;
            int resto = 0;
            int count;

            // A non-digit character makes Convert.ToInt16 throw, and the catch turns that into
            // false.
            try
            {

                // First check digit: digits at positions 8 down to 0 are weighted 2 to 10, and a
                // result of 10 or 11 becomes 0. For "111444777" the sum is 162, 162 % 11 = 8, and
                // 11 - 8 = 3. The second pass over ten digits gives 204 and 11 - 6 = 5, so
                // "11144477735" is valid.
                for (count = 1; count < 10; count++)
                {
                    soma = soma + ((Convert.ToInt16(cpf[9 - count].ToString())) * (count + 1));
                }
                resto = 11 - (soma % 11);
                
                if (resto > 9) resto = 0;
                if (resto != Convert.ToInt16(cpf[9].ToString())) return false;

                soma = 0;
                resto = 0;
                for (count = 1; count < 11; count++)
                {
                    soma = soma + ((Convert.ToInt16(cpf[10 - count].ToString())) * (count + 1));
                }
                resto = 11 - (soma % 11);
                if (resto > 9) resto = 0;
                return resto == Convert.ToInt16(cpf[10].ToString());
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Valida se o valor passado é CNPJ
        /// </summary>
        /// <param name="strCnpj"></param>
        /// <returns></returns>
        public bool CnpjValidate(string strCnpj)
        {
            string cnpj = funcoes.Somente_Numeros(strCnpj).PadLeft(14, '0');

            // Só zeros, como num campo vazio, ou dígitos a mais não formam um CNPJ
            if (cnpj.Trim('0') == String.Empty || cnpj.Length > 14)
                return false;

            int soma = 0;
            int resto = 0;
            int count;

            try
            {


                // Weights 5,4,3,2 and then 9 down to 2 over the first 12 digits. The second digit
                // uses 6 down to 2 and then 9 down to 2 over 13 digits, with the same
                // 10-or-11-becomes-0 rule.
                for (count = 0; count < 12; count++)
                {
                    if (count < 4)
                        soma = soma + ((Convert.ToInt16(cnpj[count].ToString())) * (5 - count));
                    else
                        soma = soma + ((Convert.ToInt16(cnpj[count].ToString())) * (13 - count));

                }
                resto = 11 - (soma % 11);
                if (resto > 9) resto = 0;
                if (resto != Convert.ToInt16(cnpj[12].ToString())) return false;

                soma = 0;
                resto = 0;
                for (count = 0; count < 13; count++)
                {
                    if (count < 5)
                        soma = soma + ((Convert.ToInt16(cnpj[count].ToString())) * (6 - count));
                    else
                        soma = soma + ((Convert.ToInt16(cnpj[count].ToString())) * (14 - count));

                }
                resto = 11 - (soma % 11);
                if (resto > 9) resto = 0;
                return resto == Convert.ToInt16(cnpj[13].ToString());
            }
            catch
            {
                return false;
            }
        }

    }
}
