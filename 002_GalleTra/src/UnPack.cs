/*
 * Expands bytes into uppercase two-digit hexadecimal text, each input byte becoming two output
 * characters, the reverse of Pack for even-length input. The string overloads decode and encode
 * with the system default encoding, and the ref overload replaces the caller's array with the hex
 * bytes.
 */
using System;

namespace GalleTra
{
    public static class UnPack
    {
        public static string unpack(byte[] buf)
        {
            byte[] clear_output = new byte[buf.Length * 2];
            unpack2(buf, buf.Length, ref clear_output);
            return System.Text.Encoding.Default.GetString(clear_output);
        }

        public static void unpack(ref byte[] buf, int tam_buf)
        {
            byte[] clear_output = new byte[buf.Length * 2];
            unpack2(buf, buf.Length, ref clear_output);
            buf = clear_output;
        }

        public static string unpack(string buf)
        {
            return unpack(System.Text.Encoding.Default.GetBytes(buf));
        }

        public static void unpack2(byte[] buf, int tam_buf, ref byte[] output)
        {
            byte[] buf_clear = new byte[(tam_buf) * 2];

            // Limpa o buffer de saída
            Array.Clear(buf_clear, 0, buf_clear.Length);

            for (int i = 0; i < tam_buf; i++)
            {
                // Transforma em uma STRING o valor ASCII do byte 
                string s = String.Format("{0:X2}", buf[i]);

                byte[] sb = System.Text.Encoding.Default.GetBytes(s);
                int pos = i * 2;
                buf_clear[pos] = sb[0];
                buf_clear[pos + 1] = sb[1];
            }

            Array.Clear(output, 0, output.Length);
            // Example: input byte 0x2C formats as "2C" and is stored at positions 2i and 2i+1;
            // output must hold at least tam_buf * 2 bytes for this copy.
            Array.Copy(buf_clear, output, tam_buf * 2);
        }
    }
}
