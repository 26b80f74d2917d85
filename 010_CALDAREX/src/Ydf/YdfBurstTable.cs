using System;
using System.Collections.Generic;


using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf
{
    /// <summary>
    /// An array of data bursts, representing an array of YdfSample data structures
    /// with variable length.
    /// </summary>
    public class YdfBurstTable : IEquatable<YdfBurstTable>, INamedObject
    {
        YdfSampleStructure structure;
        /// <summary>
        /// Holds one buffer per burst; YdfBurstData views write their resized buffers back into
        /// these slots.
        /// </summary>
        internal List<ByteArrayView> bursts;

        /// <summary>Returns the hash code for this burst table.</summary>
        /// <returns>An integer hash code for this table.</returns>
        public override int GetHashCode()
        {
            // Uses the burst count, which Equals also compares, so equal tables hash alike.
            return bursts.Count;
        }

        /// <summary>Overloaded version of IEquatable.Equals.</summary>
        /// <param name="other">The object this is compared to.</param>
        /// <returns>True if this is equal to the right parameter.</returns>
        public bool Equals(YdfBurstTable other)
        {
            if (other == null)
            {
                return false;
            }
            if (!this.structure.Equals(other.structure))
            {
                return false;
            }
            // Order matters: bursts are compared slot by slot, so the same bursts in a different
            // order are not equal.
            if (this.bursts.Count != other.bursts.Count)
            {
                return false;
            }
            for (int i = 0; i < this.bursts.Count; i++)
            {
                if (this.bursts[i].CompareTo(other.bursts[i]) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Returns an empty data burst table with a fixed sample structure.</summary>
        public YdfBurstTable(YdfSampleStructure structure)
        {
            bursts = new List<ByteArrayView>();
            this.structure = structure;
        }

        /// <summary>Returns the sample data structure, represented by the data burst indices.</summary>
        public YdfSampleStructure Structure
        {
            get { return structure; }
        }

        /// <summary>Returns the current amount of bursts in this burst table.</summary>
        public int BurstCount
        {
            get { return bursts.Count; }
        }

        /// <summary>Returns the name for this burst table, same as the name of the sample structure.</summary>
        public string Name
        {
            get { return structure.Name; }
        }

        /// <summary>Accesses a specific YDF sample data burst at a specific pointer location.</summary>
        /// <value>Returns an sample data burst.</value>
        /// <param name="sampleIndex">The index of the data burst (array index).</param>
        public YdfBurstData this[int sampleIndex]
        {
            get
            {
                if (sampleIndex < 0 || sampleIndex >= bursts.Count)
                {
                    throw new IndexOutOfRangeException();
                }
                // Returns a new wrapper on each access, tied to this slot, so two wrappers for the
                // same slot can compare unequal by reference.
                return new YdfBurstData(this, bursts[sampleIndex], sampleIndex);
            }
        }

        /// <summary>Adds an individually created burst of samples at the end of the burst array.</summary>
        /// <param name="burst">The new burst sample appended to the burst table array.</param>
        internal void AddBurst(YdfBurstData burst)
        {
            // Stores the burst's current buffer, then links the burst so its later resizes update
            // this slot.
            this.bursts.Add(burst.RawData);
            burst.SetBurstTable(this, bursts.Count - 1);
        }

        /// <summary>Discards all data burst, but retains the table structure.</summary>
        internal void RemoveAllData()
        {
            // Old wrappers keep their indices; writing back through them afterwards would hit
            // slots that no longer exist.
            bursts.Clear();
        }

        /// <summary>Overloaded version of object.Equals.</summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>True if the right-hand side object is equal to this.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            YdfBurstTable b = obj as YdfBurstTable;
            if ((object)b == null)
            {
                return false;
            }
            return this.Equals(b);
        }

        /// <summary>
        /// Reads a field out of the data burst.
        /// </summary>
        /// <typeparam name="T">A valid target type, that the YdfDataAccess structure can read to.</typeparam>
        /// <param name="access">The YdfDataAccess structure that specifies type conversion to <T></param>
        /// <param name="elemIndex">The index of the array element to read, if Name did not specify an array element already.</param>
        /// <param name="startSample">The start index for the blocked read operation.</param>
        /// <param name="sampleCount">The data burst block size. Default is to read the whole sample structure.</param>
        /// <returns>An jagged array of type T[][] with the data burst.</returns>
        public T[][] ReadField<T>(YdfDataAccess access, int elemIndex = 0, int startSample = 0, int sampleCount = -1) where T : struct
        {
            // In this class, sample indices count bursts, not samples inside a burst.
            if (sampleCount < 0) // field size < 0 means all fields
            {
                sampleCount = this.BurstCount - startSample;
            }
            // A negative startSample is not caught here; it fails in the indexer.
            if ((startSample + sampleCount) > this.BurstCount)
                throw new C4Exception(ErrorCode.Ydf_InvalidSample);

            T[][] ret = new T[sampleCount][];
            this.ReadFieldUnchecked(access, elemIndex, startSample, sampleCount, ret, 0);
            return ret;
        }

        /// <summary>
        /// Reads a D2 array field out of the burst table, as a multi dimensional jagged array.
        /// </summary>
        /// <typeparam name="T">A valid target type, that the YdfDataAccess structure can read to.</typeparam>
        /// <param name="access">The YdfDataAccess structure that specifies type conversion to <T></param>
        /// <param name="startSample">The start index for the blocked read operation.</param>
        /// <param name="sampleCount">The data burst block size. Default is to read the whole sample structure.</param>
        /// <returns>An multi dimensional jagged array of type T[][..] with the field data burst.</returns>
        public T[][,] ReadField2D<T>(YdfDataAccess access, int startSample = 0, int sampleCount = -1) where T : struct
        {
            if (sampleCount < 0) // field size < 0 means all fields
            {
                sampleCount = this.BurstCount - startSample;
            }
            if ((startSample + sampleCount) > this.BurstCount)
                throw new C4Exception(ErrorCode.InvalidParameter);

            T[][,] ret = new T[sampleCount][,];
            this.ReadField2DUnchecked(access, startSample, sampleCount, ret, 0);
            return ret;
        }

        internal void ReadFieldUnchecked<T>(YdfDataAccess access, int elemIndex,
                    int startSample, int sampleCount, T[][] ttarget, int targetOffset) where T : struct
        {
            // Narrows to one element once here, so each burst read below uses the already narrowed
            // access.
            if (elemIndex >= 0 && access.directDataAccess.elemCount > 1)
            {
                // field name refers to only one field of an array field definition, so individualize the access structure.
                access.directDataAccess.elemCount = 1; // access requested only for the single item
                access.directDataAccess.startBitIn += (ushort)(elemIndex * access.directDataAccess.ElemSizeBits); // because we requested elemindex_ == 0 here, it will start on this field
                elemIndex = 0; // and need not check it ever again
            }
            // Does not check the burst range; the indexer throws IndexOutOfRangeException instead.
            if (sampleCount + targetOffset > ttarget.Length)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            for (int realIndex = 0; realIndex < sampleCount; realIndex++)
            {
                YdfBurstData burst = this[startSample + realIndex];
                // Reads every sample of each burst, so the rows can differ in length.
                T[] tile = burst.ReadField<T>(access, elemIndex, 0);
                ttarget[realIndex + targetOffset] = tile;
            }
        }

        internal void ReadField2DUnchecked<T>(YdfDataAccess access,
                    int startSample, int sampleCount, T[][,] ttarget, int targetOffset) where T : struct
        {
            if (sampleCount + targetOffset > ttarget.Length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            for (int realIndex = 0; realIndex < sampleCount; realIndex++)
            {
                YdfBurstData burst = this[startSample + realIndex];
                T[,] tile = burst.ReadField2D<T>(access, 0);
                ttarget[realIndex + targetOffset] = tile;
            }
        }

        /// <summary>Gets the maximal amount of samples in a burst.</summary>
        public int GetMaxBurstSize(int startSample = 0, int sampleCount = -1)
        {
            int bursts = this.BurstCount;
            // A start at or past the end returns 0; an explicit range past the end makes the
            // indexer throw.
            if (startSample >= bursts)
            {
                return 0;
            }
            if (sampleCount < 0)
            {
                sampleCount = bursts - startSample;
            }
            int end = startSample + sampleCount;
            int ret = 0;
            for (int i = startSample; i < end; i++)
            {
                YdfBurstData burst = this[i];
                // Empty bursts count as 0, so a range of only empty bursts returns 0.
                int burstSize = burst.SampleCount;
                if (burstSize > ret)
                {
                    ret = burstSize;
                }
            }
            return ret;
        }
    }
} // CALDAREX.Ydf
