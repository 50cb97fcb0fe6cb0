/*
 * Gzip-compresses and decompresses whole byte arrays in memory; Decompress reverses Compress, so a
 * round trip gives back the original bytes.
 */
using System.IO;
using System.IO.Compression;

namespace DotNet.Framework.Common {
    public class Compressor {
        public static byte[] Compress(byte[] data) {
            MemoryStream stream = new MemoryStream();
            GZipStream gzipStream = new GZipStream(stream, CompressionMode.Compress, true);
            gzipStream.Write(data, 0, data.Length);
            // Closing writes the gzip trailer, and leaveOpen keeps the MemoryStream usable for
            // ToArray.
            gzipStream.Close();
            return stream.ToArray();
        }

        public static byte[] Decompress(byte[] data) {
            MemoryStream stream = new MemoryStream();
            stream.Write(data, 0, data.Length);
            // Rewinds so that the gzip reader starts from the first written byte.
            stream.Position = 0;
            GZipStream gzipStream = new GZipStream(stream, CompressionMode.Decompress, true);
            MemoryStream ms = new MemoryStream();
            byte[] buffer = new byte[64];
            int read = gzipStream.Read(buffer, 0, buffer.Length);
            while(read > 0) {
                ms.Write(buffer, 0, read);
                read = gzipStream.Read(buffer, 0, buffer.Length);
            }
            gzipStream.Close();
            return ms.ToArray();
        }
    }
}
