/*
 * Compresses and decompresses byte arrays entirely in memory, using SharpZipLib for BZip2 input
 * and System.IO.Compression for raw Deflate. Each method wraps the input in a MemoryStream, pipes
 * it through a codec stream and copies the output into a fresh array. Compress and Decompress are
 * inverses. The two Unzip methods differ in codec and in how many leading bytes they skip.
 */
using System;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.BZip2;

namespace LanraVia.Crypt.Zip
{
    public class ZipTools
    {
        public static void PrintBytes(byte[] bytes)
        {
            var s = bytes.Length.ToString("000000:  ");
            for (var i = 0; i < Math.Min(64, bytes.Length); i++)
            {
                s += $"{bytes[i]:x2} ";
            }
        }

        /// <summary>
        /// Bytes before offset are not read. Any failure, such as input that isn't valid BZip2, is
        /// caught and turned into a null result, so callers must check for null.
        /// </summary>
        public static byte[] UnzipBytesICS(byte[] bytes, int offset = 0)
        {
            try
            {
                using (var ms = new MemoryStream(bytes, offset, bytes.Length - offset))
                {
                    using (var ss = new BZip2InputStream(ms))
                    {
                        using (var bs = new MemoryStream())
                        {
                            ss.CopyTo(bs);
                            return bs.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                PrintBytes(bytes);
                return null;
            }
        }

        /// <summary>
        /// The first 4 bytes are always skipped before raw Deflate decoding. An array shorter than
        /// 4 bytes gives a negative count, which the MemoryStream constructor rejects with an
        /// exception.
        /// </summary>
        public static byte[] UnzipBytesSysIO(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes, 4, bytes.Length - 4))
            {
                using (var ss = new DeflateStream(ms, CompressionMode.Decompress))
                {
                    using (var bs = new MemoryStream())
                    {
                        ss.CopyTo(bs);
                        return bs.ToArray();
                    }
                }
            }
        }

        public static byte[] Compress(byte[] data)
        {
            using (var compressedStream = new MemoryStream())
            {
                using (var zipStream = new DeflateStream(compressedStream, CompressionLevel.Optimal))
                {
                    zipStream.Write(data, 0, data.Length);
                }
                // ToArray runs only after the DeflateStream is disposed, because disposing writes
                // the final compressed block; reading earlier would return truncated data.
                return compressedStream.ToArray();
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            using (var compressedStream = new MemoryStream())
            using (var inStream = new MemoryStream(data))
            using (var zipStream = new DeflateStream(inStream, CompressionMode.Decompress))
            {
                zipStream.CopyTo(compressedStream);
                return compressedStream.ToArray();
            }
        }
    }
}
