using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace LanraVia.Crypt.Blowfish
{
    /// <summary>
    /// Blowfish in ECB mode (BouncyCastle's engine) for short strings: the UTF-8 text is padded
    /// with zero bytes to whole 8-byte blocks.
    /// </summary>
    public static class BlowfishECB
    {
        public static byte[] EncryptQuick(string key, string plaintext)
        {
            var data = Encoding.UTF8.GetBytes(plaintext ?? "");
            var padded = new byte[(data.Length + 7) / 8 * 8];
            Array.Copy(data, padded, data.Length);
            return Process(true, key, padded);
        }

        /// <summary>Decrypts bytes from EncryptQuick; empty input gives "".</summary>
        public static string DecryptQuickToString(string key, byte[] data)
        {
            if (data == null || data.Length == 0)
                return "";
            var plain = Process(false, key, data);
            int len = plain.Length;
            while (len > 0 && plain[len - 1] == 0)
                len--;
            return Encoding.UTF8.GetString(plain, 0, len);
        }

        static byte[] Process(bool encrypt, string key, byte[] data)
        {
            var engine = new BlowfishEngine();
            engine.Init(encrypt, new KeyParameter(Encoding.UTF8.GetBytes(key)));
            var result = new byte[data.Length];
            for (int i = 0; i + 8 <= data.Length; i += 8)
                engine.ProcessBlock(data, i, result, i);
            return result;
        }
    }
}
