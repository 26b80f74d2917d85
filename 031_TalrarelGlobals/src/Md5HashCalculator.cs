/*
 * Reduces a byte array, a stream or a file's contents to a 16-byte MD5 digest stored in a Guid,
 * which holds exactly 16 bytes. Guid stores its first three groups little-endian, so Guid.ToString
 * does not match the usual hex digest text.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Talrarel.Globals
{
    public static class Md5HashCalculator
    {
        public static Guid FromByteArray(byte[] byteArray)
        {
            var md5 = MD5.Create();
            return new Guid(md5.ComputeHash(byteArray));
        }
        
        /// <summary>
        /// Hashes from the stream's current position to its end.
        /// </summary>
        public static Guid FromStream(Stream stream)
        {
            var md5 = MD5.Create();
            return new Guid(md5.ComputeHash(stream));
        }

        public static Guid FromFile(string filePath)
        {
            var md5 = MD5.Create();
            // Reads the whole file into memory before hashing it.
            return new Guid(md5.ComputeHash(File.ReadAllBytes(filePath)));
        }
    }
}
