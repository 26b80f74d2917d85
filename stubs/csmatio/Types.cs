// Stands in for the csmatio library (MATLAB .mat file types): only
// the members the programs call, written to the MAT-file version 5 layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace csmatio.types
{
    /// <summary>
    /// A named MATLAB array of some class and dimensions.
    /// </summary>
    public abstract class MLArray
    {
        internal const int MxStructClass = 2;
        internal const int MxCharClass = 4;
        internal const int MxDoubleClass = 6;

        protected MLArray(string name, int[] dims, int type)
        {
            Name = name ?? "";
            Dimensions = dims;
            Type = type;
        }

        public string Name { get; private set; }
        internal int[] Dimensions { get; private set; }
        internal int Type { get; private set; }
        internal int M { get { return Dimensions[0]; } }
        internal int N { get { return Dimensions[1]; } }

        /// <summary>
        /// Writes this array's class data (what follows flags, dimensions and name).
        /// </summary>
        internal abstract void WriteData(BinaryWriter writer);
    }

    /// <summary>
    /// A real double matrix, kept column by column as MATLAB stores it.
    /// </summary>
    public partial class MLDouble : MLArray
    {
        private readonly double[] _real;

        /// <summary>
        /// vals[row][column]; every row as long as the first.
        /// </summary>
        public MLDouble(string name, double[][] vals)
            : base(name, new[] { vals.Length, vals.Length == 0 ? 0 : vals[0].Length }, MxDoubleClass)
        {
            _real = new double[M * N];
            for (var row = 0; row < M; row++)
                for (var column = 0; column < N; column++)
                    _real[row + column * M] = vals[row][column];
        }

        /// <summary>
        /// vals packed column by column, m rows.
        /// </summary>
        public MLDouble(string name, double[] vals, int m)
            : base(name, new[] { m, m == 0 ? 0 : vals.Length / m }, MxDoubleClass)
        {
            _real = (double[])vals.Clone();
        }

        internal override void WriteData(BinaryWriter writer)
        {
            MatFile.WriteElement(writer, MatFile.MiDouble, _real.SelectMany(BitConverter.GetBytes).ToArray());
        }
    }

    /// <summary>
    /// A character row (one line of text).
    /// </summary>
    public class MLChar : MLArray
    {
        public MLChar(string name, string value)
            : base(name, new[] { 1, (value ?? "").Length }, MxCharClass)
        {
            _value = value ?? "";
        }

        private readonly string _value;

        internal override void WriteData(BinaryWriter writer)
        {
            MatFile.WriteElement(writer, MatFile.MiUint16, Encoding.Unicode.GetBytes(_value));
        }
    }

    /// <summary>
    /// A structure whose fields are set by name, kept in the order first set.
    /// </summary>
    public partial class MLStructure : MLArray
    {
        private readonly List<KeyValuePair<string, MLArray>> _fields = new List<KeyValuePair<string, MLArray>>();

        public MLStructure(string name, int[] dims)
            : base(name, dims, MxStructClass)
        {
        }

        public MLArray this[string fieldName]
        {
            get { return _fields.FirstOrDefault(f => f.Key == fieldName).Value; }
            set
            {
                var index = _fields.FindIndex(f => f.Key == fieldName);
                var field = new KeyValuePair<string, MLArray>(fieldName, value);
                if (index < 0)
                    _fields.Add(field);
                else
                    _fields[index] = field;
            }
        }

        internal override void WriteData(BinaryWriter writer)
        {
            // Every name gets the same null-padded length, at least 32 as MATLAB writes them.
            var nameLength = Math.Max(32, _fields.Select(f => Encoding.ASCII.GetByteCount(f.Key) + 1).DefaultIfEmpty(0).Max());
            MatFile.WriteElement(writer, MatFile.MiInt32, BitConverter.GetBytes(nameLength));
            var names = new byte[nameLength * _fields.Count];
            for (var i = 0; i < _fields.Count; i++)
                Encoding.ASCII.GetBytes(_fields[i].Key, 0, _fields[i].Key.Length, names, i * nameLength);
            MatFile.WriteElement(writer, MatFile.MiInt8, names);
            foreach (var value in ElementValues())
                MatFile.WriteMatrix(writer, value, "");
        }
    }

    /// <summary>
    /// The MAT-file version 5 element layout: an 8-byte tag (type, byte count) and data padded to
    /// 8 bytes; an array is a miMATRIX element holding flags, dimensions, name and class data.
    /// </summary>
    internal static class MatFile
    {
        internal const int MiInt8 = 1;
        internal const int MiInt32 = 5;
        internal const int MiUint32 = 6;
        internal const int MiUint16 = 4;
        internal const int MiDouble = 9;
        internal const int MiMatrix = 14;

        internal static void WriteElement(BinaryWriter writer, int type, byte[] data)
        {
            writer.Write(type);
            writer.Write(data.Length);
            writer.Write(data);
            writer.Write(new byte[(8 - data.Length % 8) % 8]);
        }

        internal static void WriteMatrix(BinaryWriter writer, MLArray array, string name)
        {
            using (var body = new MemoryStream())
            using (var bodyWriter = new BinaryWriter(body))
            {
                WriteElement(bodyWriter, MiUint32, BitConverter.GetBytes(array.Type).Concat(new byte[4]).ToArray());
                WriteElement(bodyWriter, MiInt32, array.Dimensions.SelectMany(BitConverter.GetBytes).ToArray());
                WriteElement(bodyWriter, MiInt8, Encoding.ASCII.GetBytes(name));
                array.WriteData(bodyWriter);
                bodyWriter.Flush();
                WriteElement(writer, MiMatrix, body.ToArray());
            }
        }
    }
}
