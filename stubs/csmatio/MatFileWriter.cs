// Stands in for the csmatio library's MAT-file writer (see Types.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using csmatio.types;

namespace csmatio.io
{
    /// <summary>
    /// Writes arrays to a MAT-file (version 5, little-endian, uncompressed) as soon as it is made.
    /// </summary>
    public class MatFileWriter
    {
        /// <summary>
        /// compress is accepted for the library's signature; the arrays are always written
        /// uncompressed, which every MATLAB version reads.
        /// </summary>
        public MatFileWriter(string fileName, ICollection<MLArray> data, bool compress)
        {
            using (var writer = new BinaryWriter(File.Create(fileName)))
            {
                var header = "MATLAB 5.0 MAT-file, Platform: " + Environment.OSVersion.Platform + ", Created on: " + DateTime.Now.ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture);
                writer.Write(Encoding.ASCII.GetBytes(header.PadRight(116).Substring(0, 116)));
                writer.Write(new byte[8]);
                writer.Write((short)0x0100);
                writer.Write(Encoding.ASCII.GetBytes("IM"));
                foreach (var array in data)
                {
                    MatFile.WriteMatrix(writer, array, array.Name);
                }
            }
        }
    }
}
