/*
 * Turns a numeric Winsock error code into a Portuguese text that starts with the symbolic name and
 * the number, for the messages of the socket classes. The lookup is a plain switch that keeps no
 * state. Codes not listed, 0 included, fall back to the caller's msgErro unchanged.
 */
namespace GalleTra
{
    /// <summary>
    /// Texto dos códigos de erro Winsock que ServidorSocket e ClienteSocket recebem.
    /// </summary>
    public static class WSAError
    {
        /// <summary>
        /// Devolve o texto do código, ou msgErro quando o código não é conhecido.
        /// </summary>
        public static string StrWinsockError(int errorCode, string msgErro)
        {
            // The match is on the exact int. StrWinsockError(10061, "x") gives the
            // refused-connection text, while StrWinsockError(10059, "x") gives "x" because 10059
            // has no case.
            switch (errorCode)
            {
                // Each text repeats the code in parentheses after the name, so the number stays
                // visible even though msgErro is dropped for known codes.
                case 10004: return "WSAEINTR (10004): Chamada interrompida";
                case 10009: return "WSAEBADF (10009): Descritor de socket inválido";
                case 10013: return "WSAEACCES (10013): Permissão negada";
                case 10014: return "WSAEFAULT (10014): Endereço inválido";
                case 10022: return "WSAEINVAL (10022): Argumento inválido";
                case 10024: return "WSAEMFILE (10024): Sockets abertos demais";
                case 10035: return "WSAEWOULDBLOCK (10035): Operação bloquearia";
                case 10036: return "WSAEINPROGRESS (10036): Operação em andamento";
                case 10037: return "WSAEALREADY (10037): Operação já em andamento";
                case 10038: return "WSAENOTSOCK (10038): Operação sobre algo que não é socket";
                case 10039: return "WSAEDESTADDRREQ (10039): Endereço de destino obrigatório";
                case 10040: return "WSAEMSGSIZE (10040): Mensagem longa demais";
                case 10041: return "WSAEPROTOTYPE (10041): Tipo de protocolo errado para o socket";
                case 10042: return "WSAENOPROTOOPT (10042): Opção de protocolo inválida";
                case 10043: return "WSAEPROTONOSUPPORT (10043): Protocolo não suportado";
                case 10044: return "WSAESOCKTNOSUPPORT (10044): Tipo de socket não suportado";
                case 10045: return "WSAEOPNOTSUPP (10045): Operação não suportada";
                case 10046: return "WSAEPFNOSUPPORT (10046): Família de protocolos não suportada";
                case 10047: return "WSAEAFNOSUPPORT (10047): Família de endereços não suportada";
                case 10048: return "WSAEADDRINUSE (10048): Endereço já em uso";
                case 10049: return "WSAEADDRNOTAVAIL (10049): Endereço não disponível";
                case 10050: return "WSAENETDOWN (10050): Rede fora do ar";
                case 10051: return "WSAENETUNREACH (10051): Rede inalcançável";
                case 10052: return "WSAENETRESET (10052): Conexão perdida na reinicialização da rede";
                case 10053: return "WSAECONNABORTED (10053): Conexão abortada pelo software local";
                case 10054: return "WSAECONNRESET (10054): Conexão reinicializada pelo ponto remoto";
                case 10055: return "WSAENOBUFS (10055): Sem espaço de buffer";
                case 10056: return "WSAEISCONN (10056): Socket já conectado";
                case 10057: return "WSAENOTCONN (10057): Socket não conectado";
                case 10058: return "WSAESHUTDOWN (10058): Envio após o fechamento do socket";
                case 10060: return "WSAETIMEDOUT (10060): Tempo de conexão esgotado";
                case 10061: return "WSAECONNREFUSED (10061): Conexão recusada";
                case 10064: return "WSAEHOSTDOWN (10064): Host fora do ar";
                case 10065: return "WSAEHOSTUNREACH (10065): Host inalcançável";
                case 10091: return "WSASYSNOTREADY (10091): Subsistema de rede indisponível";
                case 10093: return "WSANOTINITIALISED (10093): Winsock não inicializado";
                case 10101: return "WSAEDISCON (10101): Desligamento em andamento";
                // Going by their texts, the cases from 11001 on cover failures to find or resolve
                // a host name rather than socket calls.
                case 11001: return "WSAHOST_NOT_FOUND (11001): Host não encontrado";
                case 11002: return "WSATRY_AGAIN (11002): Host não encontrado, tente novamente";
                case 11003: return "WSANO_RECOVERY (11003): Erro irrecuperável de nome";
                case 11004: return "WSANO_DATA (11004): Nome válido, sem registro de dados";
            }

            // msgErro is returned as given, so an unknown code with a null or empty msgErro yields
            // null or empty.
            return msgErro;
        }
    }
}
