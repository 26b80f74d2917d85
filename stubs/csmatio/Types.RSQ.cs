// Stands in for the csmatio library (MATLAB .mat file types): the members the RSQ program's
// MATLAB export calls besides those in Types.cs, written to the same MAT-file version 5 layout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace csmatio.types
{
    public partial class MLDouble
    {
        /// <summary>A matrix of the given dimensions (two or more), all zero, filled by Set.</summary>
        public MLDouble(string name, int[] dims)
            : base(name, (int[])dims.Clone(), MxDoubleClass)
        {
            _real = new double[dims.Aggregate(1, (product, dim) => product * dim)];
        }

        /// <summary>
        /// Sets the element at row m and column n; with more than two dimensions the columns of
        /// all pages follow one another, as MATLAB stores them.
        /// </summary>
        public void Set(double value, int m, int n)
        {
            _real[m + n * M] = value;
        }
    }

    public partial class MLStructure
    {
        // The fields of the elements after the first (a structure array); the first element's are _fields.
        private readonly Dictionary<int, Dictionary<string, MLArray>> _laterElements = new Dictionary<int, Dictionary<string, MLArray>>();

        /// <summary>
        /// A field of the structure's element at the index (elements counted column by column).
        /// Every element has the fields any element has; one never set is written empty.
        /// </summary>
        public MLArray this[string fieldName, int index]
        {
            get
            {
                CheckIndex(index);
                if (index == 0)
                    return this[fieldName];
                return _laterElements.TryGetValue(index, out var fields) && fields.TryGetValue(fieldName, out var value) ? value : null;
            }
            set
            {
                CheckIndex(index);
                if (index == 0)
                {
                    this[fieldName] = value;
                    return;
                }
                if (this[fieldName] == null)
                    this[fieldName] = Empty();
                if (!_laterElements.TryGetValue(index, out var fields))
                    _laterElements[index] = fields = new Dictionary<string, MLArray>();
                fields[fieldName] = value;
            }
        }

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= Dimensions.Aggregate(1, (product, dim) => product * dim))
                throw new ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>The fields' values, all fields of each element in turn, as the MAT-file stores a structure array.</summary>
        private IEnumerable<MLArray> ElementValues()
        {
            var count = Dimensions.Aggregate(1, (product, dim) => product * dim);
            for (var index = 0; index < Math.Max(1, count); index++)
            {
                foreach (var field in _fields)
                {
                    if (index == 0)
                        yield return field.Value;
                    else
                        yield return _laterElements.TryGetValue(index, out var fields) && fields.TryGetValue(field.Key, out var value) ? value : Empty();
                }
            }
        }

        private static MLArray Empty() => new MLDouble("", new[] { 0, 0 });
    }

    /// <summary>
    /// A 32-bit integer matrix, kept column by column.
    /// </summary>
    public class MLInt32 : MLArray
    {
        internal const int MxInt32Class = 12;

        private readonly int[] _values;

        /// <summary>vals packed column by column, m rows.</summary>
        public MLInt32(string name, int[] vals, int m)
            : base(name, new[] { m, m == 0 ? 0 : vals.Length / m }, MxInt32Class)
        {
            _values = (int[])vals.Clone();
        }

        internal override void WriteData(BinaryWriter writer)
        {
            MatFile.WriteElement(writer, MatFile.MiInt32, _values.SelectMany(BitConverter.GetBytes).ToArray());
        }
    }
}
