/*
 * Turns a hex-digit string (either case) into bytes, two characters each, the first as high
 * nibble; an odd length gets a trailing '0'.
 */
using System;

namespace GalleTra
{
    public static class Pack
    {
        public static byte[] pack(string entrada)
        {
            Int32 val;
            Int32 i, ch, qtdSaida;
            string buf = entrada;

            if ((buf.Length % 2) == 1) { buf = buf + "0"; }
            i = 0;
            qtdSaida = 0;

            byte[] output = new byte[buf.Length / 2];

            while (i < buf.Length)
            {
                ch = buf[i];
                // Letters drop by 7 so their low four bits are 10 to 15; casting ch << 4 to byte
                // keeps that nibble on top, so "1A" gives 16 + 10 = 26.
                if (ch >= 'a' && ch <= 'f') ch = ch - 7;
                if (ch >= 'A' && ch <= 'F') ch = ch - 7;
                val = (byte)(ch << 4);
                ch = buf[i + 1];
                if (ch >= 'a' && ch <= 'f') ch = ch - 7;
                if (ch >= 'A' && ch <= 'F') ch = ch - 7;
                val += (byte)(ch & 15);
                output[qtdSaida] = (byte)val;
                qtdSaida++;
                i += 2;
            }
            return output;
        }
    }
}
