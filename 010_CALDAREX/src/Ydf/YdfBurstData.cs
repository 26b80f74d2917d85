/*
 * Holds one run of fixed-size samples as a single byte view, where sample i starts at byte i times
 * the structure's total sample size. A burst either stands alone or wraps one entry of a
 * YdfBurstTable, and in that case every method that replaces the byte view writes the new view
 * back into the table's list at the burst's index, so the two stay in step. The burst grows by
 * resizing the view, either by appending raw bytes or by adding empty samples, and its sample
 * count is derived from the byte length. Field reads and writes take a YdfDataAccess that gives a
 * field's bit position, element count and unit conversion. They check the sample range and the
 * caller's buffer, slice the view to the requested samples, then pass a pinned pointer into the
 * caller's array to the read or write delegate chosen for T. Fields with an element size of zero
 * are filled from the sample index on read and rejected on write.
 */
using System;
using System.Runtime.CompilerServices;


using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf
{
    /// <summary>
    /// A burst of YDF samples with a well defined memory structure.
    /// </summary>
    public class YdfBurstData : YdfSampleTableBase, IEquatable<YdfBurstData>
    {
        /// <summary>
        /// Backing bytes for all samples in this burst; every method that changes them assigns a
        /// new view here, so the copy held by a linked table must then be refreshed.
        /// </summary>
        ByteArrayView rawData;
        YdfBurstTable table; // set, when this burst is part of a larger burst table
        int burstIndex; // valid only when table != null

        /// <summary>Returns the hash code for this data burst.</summary>
        /// <returns>An integer hash code that reflects the contents of this bust.</returns>
        public override int GetHashCode()
        {
            // Uses the buffer length, which equal bursts always share, so equal bursts hash alike.
            return rawData.Length;
        }

        /// <summary>Overloaded version of IEquatable.Equals.</summary>
        /// <param name="other">The object this is compared to.</param>
        /// <returns>True if this is equal to the right parameter.</returns>
        public bool Equals(YdfBurstData other)
        {
            // Equality needs both the same sample structure and byte-for-byte equal contents, so
            // two bursts with identical bytes but different structures are not equal.
            if (other == null)
            {
                return false;
            }
            if (!this.structure.Equals(other.structure))
            {
                return false;
            }
            // CompareTo returning zero is taken as equal contents; the structure check above has
            // already ruled out bursts whose bytes mean something different.
            return this.rawData.CompareTo(other.rawData) == 0;
        }

        /// <summary>Returns the raw data buffer of this data burst.</summary>
        public ByteArrayView RawData
        {
            get { return rawData; }
            // Assigning a new view replaces this burst's data, and a linked table gets the same
            // view at this burst's index, so later reads through the table see the new buffer.
            set
            {
                rawData = value;
                // Without this write-back the table's list would still hold the old view, because
                // the list keeps its own reference and not this wrapper.
                if (table != null)
                {
                    table.bursts[burstIndex] = rawData;
                }
            }
        }

        /// <summary>Returns the index of this part in a burst listing, or -1 if not available.</summary>
        public int BurstIndex { get { return burstIndex; } }

        /// <summary>Links this burst to a burst table, if it is part of a larger burst array.</summary>
        /// <param name="table">The burst table containing this burst.</param>
        /// <param name="burstIndex">The index of this burst in the burst table.</param>
        internal void SetBurstTable(YdfBurstTable table, int burstIndex)
        {
            // Called by YdfBurstTable.AddBurst right after the view is appended, so burstIndex is
            // the position of that view in the table's list.
            this.table = table;
            this.burstIndex = burstIndex;
        }

        /// <summary>Creates an empty sample burst with the given memory structure.</summary>
        /// <param name="structure">The underlying data structure of each sample in this burst.</param>
        public YdfBurstData(YdfSampleStructure structure)
            : base(structure)
        {
            // A new standalone burst starts with a zero-length view, so Count is 0 and no table is
            // linked.
            rawData = new ByteArrayView(0);
        }

        /// <summary>
        /// Used by the table's indexer, which builds a fresh wrapper around the stored view on each
        /// access; because the table is set here, changes made through the wrapper are written back
        /// to the table.
        /// </summary>
        internal YdfBurstData(YdfBurstTable table, ByteArrayView rawData, int burstindex): base(table.Structure)
        {
            this.rawData = rawData;
            this.burstIndex = burstindex;
            this.table = table;
        }

        /// <summary>Removes all data from the burst.</summary>
        internal void RemoveAllData()
        {
            // Replaces the data with an empty view rather than clearing it in place, then updates
            // the table entry, so the table then records an empty burst at this index.
            rawData = new ByteArrayView(0);
            if (table != null)
            {
                table.bursts[burstIndex] = rawData;
            }
        }

        /// <summary>
        /// Returns the bytes of one sample; for example, with a total sample size of 12, sample 3
        /// covers bytes 36 to 47.
        /// </summary>
        internal ByteArrayView GetSampleBuffer(int sampleIndex)
        {
            int sampleSize = structure.TotalSampleSize;
            // No bounds check is made here; an out-of-range index is left to rawData.Range to
            // handle.
            int sampleStart = sampleIndex * sampleSize;
            return rawData.Range(sampleStart, sampleSize);
        }

        /// <summary>Accesses a specific YdfSample in this data burst.</summary>
        /// <value>A YdfSample structure with the sample data and structural information.</value>
        /// <param name="sampleIndex">The index of the sample.</param>
        public override YdfSample this[int sampleIndex]
        {
            // Builds a new YdfSample on each access over the slice for this index, using the same
            // offset formula as GetSampleBuffer.
            get
            {
                int sampleSize = structure.TotalSampleSize;
                int sampleStart = sampleIndex * sampleSize;
                ByteArrayView sampleBuffer = rawData.Range(sampleStart, sampleSize);
                return new YdfSample(sampleBuffer, this, sampleIndex, null);
            }
        }

        /// <summary>
        /// Reports only the byte length of the sample buffer, not the size of this object or of its
        /// structure.
        /// </summary>
        ulong MemoryUsage()
        {
            return (ulong)this.rawData.Length;
        }

        /// <summary>Obtains the amount of samples stored in this data burst.</summary>
        public override int Count
        {
            // Integer division, so a 100-byte buffer with 12-byte samples gives 8 samples and the
            // 4 trailing bytes are not counted.
            get { return rawData.Length / structure.TotalSampleSize; }
        }

        /// <summary>Appends a set of raw bytes to the data burst.</summary>
        /// <param name="data">A YdfSampleStructure has to define the memory structure of these bytes.</param>
        internal void AddRawSamples(ByteArrayView data)
        {
            // An empty append returns early, so nothing is resized and the table entry stays as it
            // is.
            if (data.Length == 0)
            {
                return;
            }
            int oldlen = rawData.Length;
            // Resize returns the view that is kept from now on; for example, 24 existing bytes
            // plus 12 new ones give a 36-byte view.
            rawData = rawData.Resize(rawData.Length + data.Length);
            // The new bytes are copied in at the old length, directly after the existing samples,
            // so earlier samples keep their offsets.
            rawData.Write(oldlen, data);
            // The resize produced a new view that is held here, so the table entry must be updated
            // to point at it.
            if (table != null)
            {
                table.bursts[burstIndex] = rawData;
            }
        }

        /// <summary>Appends a number of zero-initialized samples to the data burst.</summary>
        /// <param name="howMany">The amount of valid samples to add at the end of the burst.</param>
        public void AddSamples(int howMany)
        {
            // Zero or negative counts leave the burst unchanged.
            if (howMany <= 0)
            {
                return;
            }
            // The growth is measured in whole samples: adding 2 samples of 12 bytes lengthens the
            // view by 24 bytes, and Count rises by 2.
            rawData = rawData.Resize(rawData.Length + (howMany * structure.TotalSampleSize));
            if (table != null)
            {
                table.bursts[burstIndex] = rawData;
            }
        }

        /// <summary>Overloaded version of object.Equals.</summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>True if the right-hand side object is equal to this.</returns>
        public override bool Equals(object obj)
        {
            // Takes the typed Equals path only for YdfBurstData instances; null or any other type
            // gives false.
            if (obj == null)
            {
                return false;
            }
            YdfBurstData b = obj as YdfBurstData;
            if ((object)b == null)
            {
                return false;
            }
            return this.Equals(b);
        }

        /// <summary>
        /// Reads one field from a range of samples into a one-dimensional array starting at
        /// targetOffset, with one value written per sample.
        /// </summary>
        internal override unsafe void ReadField<T>(YdfDataAccess access, int elemIndex, int startSample, int sampleCount, T[] ttarget, int targetOffset)
        {
            // The delegate is chosen from the access description for the requested element type
            // before any check runs.
            YdfDataAccessFunctions.ReadDataDelegate ReadData = access.directDataAccess.ReadFunction<T>();
            // An array field with a non-negative elemIndex is narrowed to that single element. A
            // negative elemIndex leaves the access as it is.
            if (elemIndex >= 0 && access.directDataAccess.elemCount > 1)
            {
                // field name refers to only one field of an array field definition, so individualize the access structure.
                access.directDataAccess.elemCount = 1; // access requested only for the single item
                // Moves the start bit forward by whole elements: with 16-bit elements, elemIndex 3
                // shifts the start by 48 bits.
                access.directDataAccess.startBitIn += (ushort)(elemIndex * access.directDataAccess.ElemSizeBits); // because we requested elemindex_ == 0 here, it will start on this field
                elemIndex = 0; // and need not check it ever again
            }
            // A negative count means read to the end: with 10 samples and startSample 4,
            // sampleCount becomes 6.
            if (sampleCount < 0) // field size < 0 means all fields
            {
                sampleCount = this.SampleCount - startSample;
            }
            // Rejects a range that runs past the last sample before any bytes are read.
            if ((startSample + sampleCount) > this.SampleCount)
                throw new C4Exception(ErrorCode.Ydf_InvalidSample);
            // The target must hold sampleCount values from targetOffset on, because the delegate
            // writes them one after another through a raw pointer.
            if (sampleCount + targetOffset > ttarget.Length)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            // The conversion is copied into a local so it can be passed by ref to the delegate.
            PeldetroUnitConversion convert = access.conversion;

            // A zero element size marks a field that has no stored bits; its value is the sample's
            // 1-based position, so startSample 3 with count 2 yields 4 and 5.
            if (access.directDataAccess.ElemSizeBits == 0)
            {
                for (int i=startSample; i < startSample + sampleCount; i++)
                {
                    // Each value goes through PeldetroVariant, so any T that the variant can
                    // convert to is accepted here, not only the eleven pointer types handled
                    // below.
                    ttarget[targetOffset] = ((PeldetroVariant)(i + 1)).To<T>();
                    targetOffset++;
                }
                return;
            }

            ByteArrayView bsrc = rawData;
            // Slices the view to exactly the requested samples, so the delegate sees sample
            // startSample at offset 0.
            bsrc = bsrc[startSample * structure.TotalSampleSize, sampleCount * structure.TotalSampleSize];

            if (sampleCount == 0)
            {
                return; // nothing to read
            }

            // cannot use a generic <T> here, but we must cover all possible types and check one by one...
            if (typeof(T) == typeof(byte))
            {
                // Only these eleven element types are handled, each by casting the array through
                // object to its concrete type. The fixed statement pins the array so the pointer
                // stays valid while the delegate runs. For any other T no branch runs.
                fixed (byte* ptr = &((byte[])(object)ttarget)[targetOffset])
                {
                    // The access is passed by ref, so the delegate works on the narrowed element
                    // settings made above.
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(sbyte))
            {
                fixed (sbyte* ptr = &((sbyte[])(object)ttarget)[targetOffset])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(ushort))
            {
                fixed (ushort* ptr = &((ushort[])(object)ttarget)[targetOffset])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(short))
            {
                fixed (short* ptr = &((short[])(object)ttarget)[targetOffset])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(uint))
            {
                fixed (uint* ptr = &((uint[])(object)ttarget)[targetOffset])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(int))
            {
                fixed (int* ptr = &((int[])(object)ttarget)[targetOffset])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(ulong))
            {
                fixed (ulong* ptr = &((ulong[])(object)ttarget)[targetOffset])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(long))
            {
                fixed (long* ptr = &((long[])(object)ttarget)[targetOffset])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(float))
            {
                fixed (float* ptr = &((float[])(object)ttarget)[targetOffset])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(double))
            {
                fixed (double* ptr = &((double[])(object)ttarget)[targetOffset])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(DateTime))
            {
                fixed (DateTime* ptr = &((DateTime[])(object)ttarget)[targetOffset])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
        }

        /// <summary>
        /// Writes values from sourceData, starting at sourceOffset, into one field of a range of
        /// samples. It uses the same range rules as ReadField and changes the bytes in place, so
        /// the byte view is not replaced.
        /// </summary>
        public override unsafe void WriteField<T>(YdfDataAccess access,
                        T[] sourceData, int elemIndex = 0, int startSample = 0, int sampleCount = -1, int sourceOffset = 0)
        {
            // Narrows an array field to one element exactly as ReadField does, so the write
            // touches only the bits of that element.
            if (elemIndex >= 0 && access.directDataAccess.elemCount > 1)
            {
                // field name refers to only one field of an array field definition, so individualize the access structure.
                access.directDataAccess.elemCount = 1; // access requested only for the single item
                access.directDataAccess.startBitIn += (ushort)(elemIndex * access.directDataAccess.ElemSizeBits); // because we requested elemindex_ == 0 here, it will start on this field
                elemIndex = 0; // and need not check it ever again
            }
            // By default the whole burst from startSample on is written; with 10 samples and
            // startSample 7, three values are taken from the source.
            if (sampleCount < 0) // field size < 0 means all fields
            {
                sampleCount = this.SampleCount - startSample;
            }
            // Writing never grows the burst; samples must already exist, for example through
            // AddSamples, before they can be written.
            if ((startSample + sampleCount) > this.SampleCount)
            {
                throw new C4Exception(ErrorCode.Ydf_InvalidSample);
            }
            if (sampleCount + sourceOffset > sourceData.Length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            // Fields with a zero element size have no bytes to hold a value, so a write is refused
            // rather than skipped.
            if (access.directDataAccess.ElemSizeBits == 0)
            {
                throw new C4Exception(ErrorCode.Ydf_InvalidDataConversion, "Auto fields cannot be written.");
            }

            ByteArrayView bsrc = rawData;
            // The slice starts at the first target sample, so the delegate writes sample
            // startSample at offset 0 of bsrc.
            bsrc = bsrc[startSample * structure.TotalSampleSize, sampleCount * structure.TotalSampleSize];

            // The write delegate is chosen for T only after every check has passed.
            YdfDataAccessFunctions.WriteDataDelegate WriteData = access.directDataAccess.WriteFunction<T>();

            PeldetroUnitConversion convert = access.conversion;

            // An empty range returns here, before any array element is pinned.
            if (sampleCount == 0)
            {
                return; // nothing to write
            }

            // cannot use a generic <T> here, but we must cover all possible types and check one by one...
            if (typeof(T) == typeof(byte))
            {
                // The same type dispatch as in ReadField is used, but the pinned pointer now
                // points into the source array, which is read from.
                fixed (byte* ptr = &((byte[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(sbyte))
            {
                fixed (sbyte* ptr = &((sbyte[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(ushort))
            {
                fixed (ushort* ptr = &((ushort[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(short))
            {
                fixed (short* ptr = &((short[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(uint))
            {
                fixed (uint* ptr = &((uint[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(int))
            {
                fixed (int* ptr = &((int[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(ulong))
            {
                fixed (ulong* ptr = &((ulong[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(long))
            {
                fixed (long* ptr = &((long[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(float))
            {
                fixed (float* ptr = &((float[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(double))
            {
                fixed (double* ptr = &((double[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(DateTime))
            {
                fixed (DateTime* ptr = &((DateTime[])(object)sourceData)[sourceOffset])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
        }

        /// <summary>
        /// Reads every element of an array field into a rectangular array, with one row per sample
        /// and one column per element; no single element is chosen here.
        /// </summary>
        internal override unsafe void ReadField2D<T>
                        (YdfDataAccess access,
                        int startSample, int sampleCount, T[,] ttarget, int targetOffset = 0)
        {
            // Unlike the one-dimensional read, the access is not narrowed, so elemCount stays at
            // the full array length.
            YdfDataAccessFunctions.ReadDataDelegate ReadData = access.directDataAccess.ReadFunction<T>();
            ByteArrayView bsrc = rawData;

            if (sampleCount < 0) // field size < 0 means all fields
            {
                sampleCount = this.SampleCount - startSample;
            }
            if ((startSample + sampleCount) > this.SampleCount)
                throw new C4Exception(ErrorCode.Ydf_InvalidSample);
            // The first dimension counts samples, so rows targetOffset up to targetOffset plus
            // sampleCount must exist.
            if (sampleCount + targetOffset > ttarget.GetLength(0))
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            // The column count must equal the field's element count, because each row receives
            // exactly one sample's elements.
            if (access.directDataAccess.elemCount != ttarget.GetLength(1))
                throw new C4Exception(ErrorCode.Ydf_InvalidDataConversion, "Array and field dimensions mismatch.");

            PeldetroUnitConversion convert = access.conversion;

            // An empty range returns before auto fields are filled or any pointer is taken.
            if (sampleCount == 0)
                return; // nothing to read

            // A field with a zero element size fills every column of a row with that sample's
            // 1-based position.
            if (access.directDataAccess.ElemSizeBits == 0)
            {
                for (int i=startSample; i < startSample + sampleCount; i++)
                {
                    for (int j=0;j<access.directDataAccess.elemCount;j++)
                    {
                        // Each row repeats one value: sample 4 sets every element in its row to 5.
                        ttarget[targetOffset,j] = ((PeldetroVariant)(i + 1)).To<T>();
                    }
                    targetOffset++;
                }
                return;
            }
            // Unlike ReadField, the slice is taken only after the auto-field check, and is used
            // only by the pointer reads below.
            bsrc = bsrc[startSample * structure.TotalSampleSize, sampleCount * structure.TotalSampleSize];

            // cannot use a generic <T> here, but we must cover all possible types and check one by one...
            if (typeof(T) == typeof(byte))
            {
                // Rectangular arrays are stored row by row, so the pointer to element
                // targetOffset,0 reaches consecutive rows. In a T[5,4] array with targetOffset 2,
                // it starts at flat element 8, and the delegate fills sampleCount times elemCount
                // values from there.
                fixed (byte* ptr = &((byte[,])(object)ttarget)[targetOffset,0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(sbyte))
            {
                fixed (sbyte* ptr = &((sbyte[,])(object)ttarget)[targetOffset,0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(ushort))
            {
                fixed (ushort* ptr = &((ushort[,])(object)ttarget)[targetOffset, 0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(short))
            {
                fixed (short* ptr = &((short[,])(object)ttarget)[targetOffset, 0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(uint))
            {
                fixed (uint* ptr = &((uint[,])(object)ttarget)[targetOffset, 0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(int))
            {
                fixed (int* ptr = &((int[,])(object)ttarget)[targetOffset, 0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(ulong))
            {
                fixed (ulong* ptr = &((ulong[,])(object)ttarget)[targetOffset, 0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(long))
            {
                fixed (long* ptr = &((long[,])(object)ttarget)[targetOffset, 0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(float))
            {
                fixed (float* ptr = &((float[,])(object)ttarget)[targetOffset, 0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(double))
            {
                fixed (double* ptr = &((double[,])(object)ttarget)[targetOffset, 0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(DateTime))
            {
                fixed (DateTime* ptr = &((DateTime[,])(object)ttarget)[targetOffset, 0])
                {
                    ReadData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
        }

        /// <summary>
        /// Writes every element of an array field from a rectangular source, one row per sample,
        /// with the same range and shape rules as ReadField2D.
        /// </summary>
        public override unsafe void WriteField2D<T>(YdfDataAccess access,
                    T[,] sourceData, int startSample = 0, int sampleCount = -1, int sourceOffset = 0)
        {
            // The delegate is chosen before the checks here, but it is used only after they pass.
            YdfDataAccessFunctions.WriteDataDelegate WriteData = access.directDataAccess.WriteFunction<T>();
            ByteArrayView bsrc = rawData;
            PeldetroUnitConversion convert = access.conversion;

            if (sampleCount < 0) // field size < 0 means all fields
            {
                sampleCount = this.SampleCount - startSample;
            }
            if ((startSample + sampleCount) > this.SampleCount)
            {
                throw new C4Exception(ErrorCode.Ydf_InvalidSample);
            }
            if (sampleCount + sourceOffset > sourceData.GetLength(0))
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            // Each row must supply exactly elemCount values, because the delegate reads rows back
            // to back from the pinned pointer.
            if (access.directDataAccess.elemCount != sourceData.GetLength(1))
            {
                throw new C4Exception(ErrorCode.Ydf_InvalidDataConversion, "Array and field dimensions mismatch.");
            }

            // The empty-range return comes before the auto-field check, so a zero-length write to
            // an auto field succeeds without error.
            if (sampleCount == 0)
            {
                return; // nothing to write
            }
            // Auto fields have no stored bits, so writing to them is refused.
            if (access.directDataAccess.ElemSizeBits == 0)
            {
                throw new C4Exception(ErrorCode.Ydf_InvalidDataConversion, "Auto fields cannot be written");
            }
            // Slices the view to the target samples so the delegate writes sample startSample at
            // offset 0.
            bsrc = bsrc[startSample * structure.TotalSampleSize, sampleCount * structure.TotalSampleSize];

            // cannot use a generic <T> here, but we must cover all possible types and check one by one...
            if (typeof(T) == typeof(byte))
            {
                // Pins row sourceOffset of the source, and the following rows are read in order
                // for the remaining samples.
                fixed (byte* ptr = &((byte[,])(object)sourceData)[sourceOffset,0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(sbyte))
            {
                fixed (sbyte* ptr = &((sbyte[,])(object)sourceData)[sourceOffset,0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(ushort))
            {
                fixed (ushort* ptr = &((ushort[,])(object)sourceData)[sourceOffset, 0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(short))
            {
                fixed (short* ptr = &((short[,])(object)sourceData)[sourceOffset, 0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(uint))
            {
                fixed (uint* ptr = &((uint[,])(object)sourceData)[sourceOffset, 0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(int))
            {
                fixed (int* ptr = &((int[,])(object)sourceData)[sourceOffset, 0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(ulong))
            {
                fixed (ulong* ptr = &((ulong[,])(object)sourceData)[sourceOffset, 0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(long))
            {
                fixed (long* ptr = &((long[,])(object)sourceData)[sourceOffset, 0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(float))
            {
                fixed (float* ptr = &((float[,])(object)sourceData)[sourceOffset, 0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(double))
            {
                fixed (double* ptr = &((double[,])(object)sourceData)[sourceOffset, 0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
            else if (typeof(T) == typeof(DateTime))
            {
                fixed (DateTime* ptr = &((DateTime[,])(object)sourceData)[sourceOffset, 0])
                {
                    WriteData(bsrc, ref access.directDataAccess, sampleCount, ptr, ref convert);
                }
            }
        }
    }
} // CALDAREX.Ydf
