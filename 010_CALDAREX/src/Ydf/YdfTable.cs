using CALDAREX.Collections;
using CALDAREX.Peldetro;
using System;
using System.Collections.Generic;

namespace CALDAREX.Ydf
{
	/* a table stores data in chunks, each chunk contains the same number of samples where
	 * a sample will contain only the pure data without any additional structures.
	 */
	public class YdfTable : YdfSampleTableBase, IEquatable<YdfTable>
	{
		internal YdfTableData tableData;
		YdfBurstTable[] burstTables;

		#region Eqality Methods

		public override int GetHashCode()
		{
			// The hash is based on the object reference, so equal tables can still return
			// different hashes.
			return base.GetHashCode();
		}

		public bool Equals(YdfTable other)
		{
			if (other == null)
				return false;
			// table and burst tables must be in sync in this regard
			if (!tableData.Equals(other.tableData))
				return false;

			var sz = burstTables == null ? 0 : burstTables.Length;
			var osz = other.burstTables == null ? 0 : other.burstTables.Length;
			if (sz != osz) return false;
			for (var i = 0; i < sz; i++)
			{
				if (!burstTables[i].Equals(other.burstTables[i]))
					return false;
			}

			return true;
		}

		#endregion

		private YdfTable(YdfTableData tbd)
			: base(tbd.Structure)
		{
			this.tableData = tbd;
			// This constructor leaves burstTables null, so burst reads on such a table fail.
			this.burstTables = null;
		}

		public YdfTable(YdfSampleStructure structure)
			: base(structure)
		{
			tableData = new YdfTableData(structure);
			var bursts = structure.BurstStructures;
			if (bursts != null)
			{
				burstTables = new YdfBurstTable[bursts.Length];
				for (var i = 0; i < bursts.Length; i++)
				{
					var burst = bursts[i];
					burstTables[i] = new YdfBurstTable(burst);
				}
			}
			else
				burstTables = null;
		}

		public override string ToString()
		{
			var structure = tableData.Structure;
			var str = string.Format("Table({1},sin={0},type={2}", structure.sin, structure.name, structure.Type);
			str += " sampleSize=" + tableData.Structure.TotalSampleSize;
			if (structure.BurstStructures != null)
				str += " bursts=" + structure.BurstStructures.Length;
			str += ")=";
			str += tableData.SampleCount;
			str += " samples";
			return str;
		}

		public override int Count
		{
			get
			{
				return tableData.SampleCount;
			}
		}

		YdfTableData TableData
		{
			get
			{
				return tableData;
			}
		}


		/* the returned data-view is only valid until the next call to this function.
		 * It is advised to immediately convert the desired subentry into its default struct type.
		 */
		public override YdfSample this[int sampleIndex]
		{
			get
			{
				var sampleData = tableData.GetSampleBuffer(sampleIndex);

				var structure = tableData.Structure;
				YdfBurstData[] bursts = null;
				if (structure.BurstStructures != null)
				{
					var nBursts = structure.BurstStructures.Length;
					bursts = new YdfBurstData[nBursts];
					for (var i = 0; i < nBursts; i++)
					{
						// A burst table is indexed by the same sample index as the main data,
						// which relies on every add path appending to both.
						bursts[i] = burstTables[i][sampleIndex];
					}
				}

				return new YdfSample(sampleData, this, sampleIndex, bursts);
			}
		}

		public YdfBurstTable[] BurstTables
		{
			get
			{
				return burstTables;
			}
		}


		/* NewSample
		 */
		public YdfSample NewSample()
		{
			// The index is read before adding, so it equals the position of the new sample. The
			// main data and every burst table get one entry each, which keeps their counts in
			// step.
			var sampleIndex = this.SampleCount;
			var sampleData = tableData.AddSampleAndReturnBuffer();

			var structure = tableData.Structure;
			YdfBurstData[] bursts = null;
			if (structure.BurstStructures != null)
			{
				var nBursts = structure.BurstStructures.Length;
				bursts = new YdfBurstData[nBursts];
				for (var i = 0; i < nBursts; i++)
				{
					bursts[i] = new YdfBurstData(structure.BurstStructures[i]);
					burstTables[i].AddBurst(bursts[i]);
				}
			}

			return new YdfSample(sampleData, this, sampleIndex, bursts);
		}

		/* AddSample
		 */
		public YdfSample AddSample(YdfSample sample)
		{
			var sampleIndex = tableData.SampleCount;
			var structure = tableData.Structure;
			// The structure is compared by reference, so an equal but separate structure instance
			// is rejected.
			if (sample.Structure != structure)
				throw new C4Exception(ErrorCode.Ydf_InvalidSample);

			tableData.AddSample(sample.RawData);

			var bursts = sample.Bursts;
			if (structure.BurstStructures != null)
			{
				var sbCount = structure.BurstStructures.Length;
				for (var i = 0; i < sbCount; i++)
				{
					YdfBurstData bd = null;
					// Bursts missing from the source sample are replaced by empty ones, so every
					// burst table still grows by exactly one entry.
					if (bursts != null && bursts.Length > i)
					{
						bd = bursts[i];
					}
					else
					{
						bd = new YdfBurstData(structure.BurstStructures[i]);
					}
					burstTables[i].AddBurst(bd);
				}
			}

			// The sample that comes back is a fresh view into this table, not the sample that was
			// passed in.
			return this[sampleIndex];
		}

		/* AddSample
		 */
		public YdfSample AddSample(CALDAREX.Collections.ByteArrayView rawData)
		{
			var sampleIndex = this.SampleCount;
			tableData.AddSample(rawData);

			var structure = tableData.Structure;
			YdfBurstData[] bursts = null;
			if (structure.BurstStructures != null)
			{
				var nBursts = structure.BurstStructures.Length;
				bursts = new YdfBurstData[nBursts];
				for (var i = 0; i < nBursts; i++)
				{
					bursts[i] = new YdfBurstData(structure.BurstStructures[i]);
					burstTables[i].AddBurst(bursts[i]);
				}
			}

			return this[sampleIndex];
		}

		#region Data Management Methods

		/* RemoveAllData removes all samples, essentially resetting the table
		*/
		public void RemoveAllData()
		{
			if (tableData != null)
				tableData.RemoveAllData();
			if (burstTables != null)
			{
				foreach (var tbl in burstTables)
				{
					tbl.RemoveAllData();
				}
			}
		}


		#endregion

		#region Field Access Methods

		internal override void ReadField2D<T>(YdfDataAccess access, int startSample, int sampleCount, T[,] ttarget, int targetOffset)
		{
			// A negative count means "up to the end of the table", for example start 5 in a
			// 12-sample table reads 7 samples.
			if (sampleCount < 0)
				sampleCount = this.SampleCount - startSample;

			if (startSample + sampleCount > SampleCount)
				throw new C4Exception(ErrorCode.Ydf_InvalidSample);

			if (sampleCount + targetOffset > ttarget.Length)
				throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

			// The first dimension bounds the sample count. The check against Length above is
			// weaker, because Length covers both dimensions.
			if (sampleCount + targetOffset > ttarget.GetLength(0))
				throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

			// The second dimension must equal the field's element count exactly; a larger or
			// smaller array is rejected rather than partly filled.
			if (access.directDataAccess.elemCount != ttarget.GetLength(1))
				throw new C4Exception(ErrorCode.Ydf_InvalidDataConversion, "Array and field dimensions mismatch.");

			tableData.ReadField2DUnchecked(access, startSample, sampleCount, ttarget, targetOffset);
		}

		internal override void ReadField<T>(YdfDataAccess access, int elemIndex, int startSample, int sampleCount, T[] ttarget, int targetOffset)
		{
			// A non-negative elemIndex on an array field narrows the access to one element by
			// moving the start bit. For example, elemIndex 2 with 16-bit elements adds 32 bits.
			// This changes the passed access object itself.
			if (elemIndex >= 0 && access.directDataAccess.elemCount > 1)
			{
				// if we access an element field directly indexed, then we create a clone of the access structure
				// that restricts the access to only that element
				access.directDataAccess.elemCount = 1;
				// The bit offset is stored as UInt16, so the sum has to stay within that range.
				access.directDataAccess.startBitIn += (UInt16)(elemIndex * (int)access.directDataAccess.ElemSizeBits);
				elemIndex = 0;
			}

			if (sampleCount < 0)
				sampleCount = this.SampleCount - startSample;

			if (startSample + sampleCount > SampleCount)
				throw new C4Exception(ErrorCode.Ydf_InvalidSample);

			if (sampleCount + targetOffset > ttarget.Length)
				throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

			// we let the structure have at least size 0 without data backing, to access this data type we simply create it
			if (access.directDataAccess.ElemSizeBits == 0)
			{
				for (int i = startSample; i < startSample + sampleCount; i++)
				{
					var v = (PeldetroVariant)(i + 1);
					ttarget[targetOffset] = v.To<T>();
					targetOffset++;
				}
				return;
			}

			tableData.ReadFieldUnchecked<T>(access, startSample, sampleCount, ttarget, targetOffset);
		}

		/* it is required that all bursts have the same structure
		 */
		public T[][] ReadBurstField<T>(YdfDataAccess access, int elemIndex = 0, int startSample = 0, int sampleCount = -1) where T: struct
		{
			var burstIndex = access.directDataAccess.burstIndex;
			// Burst reads go through the burst table chosen by the access, so the access must
			// belong to a burst structure of this table.
			if (burstIndex < 0 || burstIndex >= burstTables.Length)
				throw new C4Exception(ErrorCode.InvalidParameter, "Invalid burst index");

			return burstTables[burstIndex].ReadField<T>(access, elemIndex, startSample, sampleCount);
		}

		/* it is required that all bursts have the same structure
		 */
		public T[][,] ReadBurstField2D<T>(YdfDataAccess access, int startSample = 0, int sampleCount = -1) where T : struct
		{
			var burstIndex = access.directDataAccess.burstIndex;
			if (burstIndex < 0 || burstIndex >= burstTables.Length)
				throw new C4Exception(ErrorCode.InvalidParameter, "Invalid burst index");

			return burstTables[burstIndex].ReadField2D<T>(access, startSample, sampleCount);
		}

		public override void WriteField<T>(YdfDataAccess access, T[] sourceData, int elemIndex = 0, int startSample = 0, int sampleCount = -1, int sourceOffset = 0)
		{
			if (elemIndex >= 0 && access.directDataAccess.elemCount > 1)
			{
				// if we access an element field directly indexed, then we create a clone of the access structure
				// that restricts the access to only that element
				access.directDataAccess.elemCount = 1;
				access.directDataAccess.startBitIn += (UInt16)(elemIndex * (int)access.directDataAccess.ElemSizeBits);
				elemIndex = 0;
			}

			if (sampleCount < 0)
				sampleCount = this.SampleCount - startSample;

			if (startSample + sampleCount > SampleCount)
				throw new C4Exception(ErrorCode.Ydf_InvalidSample);

			if (sampleCount + sourceOffset > sourceData.Length)
				throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

			// Unlike a read, a zero-size field cannot be written, since nothing backs it.
			if (access.directDataAccess.ElemSizeBits == 0)
				throw new C4Exception(ErrorCode.Ydf_InvalidSample);

			tableData.WriteFieldUnchecked<T>(access, startSample, sampleCount, sourceData, sourceOffset);
		}

		public override void WriteField2D<T>(YdfDataAccess access, T[,] sourceData, int startSample = 0, int sampleCount = -1, int sourceOffset = 0)
		{
			if (sampleCount < 0)
				sampleCount = this.SampleCount - startSample;

			if (startSample + sampleCount > SampleCount)
				throw new C4Exception(ErrorCode.Ydf_InvalidSample);

			if (sampleCount + sourceOffset > sourceData.GetLength(0))
				throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

			if (access.directDataAccess.elemCount != sourceData.GetLength(1))
				throw new C4Exception(ErrorCode.Ydf_InvalidDataConversion, "Array and field dimensions mismatch.");

			tableData.WriteField2DUnchecked(access, startSample, sampleCount, sourceData, sourceOffset);
		}
		#endregion

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			var a = obj as YdfTable;
			if (a == null)
				return false;
			return this.Equals(a);
		}
	}


	/* Internal table that stripes the data over several chunks, one chunk is guaranteed
	 * to contain only complete samples. It is assumed that all samples have the same format.
	 */
	class YdfTableData : IEquatable<YdfTableData>
	{
		const int	maxChunkSizeInBytes = 256 * 1024; // 256kB
		List<ByteArrayView> dataChunks;
		int sampleCount;		// samples in table, i.e. samples currently stored
		int samplesPerChunk;	// num of samples per chunk
		int allocSampleCount;	// allocated number of samples for this table

		YdfSampleStructure structure;

		/* The unchecked accessors take the range as checked by YdfTable and go chunk by chunk, each
		 * part through a burst view over the chunk, so table and burst data share one reader and
		 * writer. An element index was already applied to the access, so -1 is passed on.
		 */
		public void ReadFieldUnchecked<T>(YdfDataAccess access, int startSample, int sampleCount, T[] ttarget, int targetOffset) where T : struct
		{
			ForEachChunk(startSample, sampleCount, (view, first, count, done) => view.ReadField<T>(access, -1, first, count, ttarget, targetOffset + done));
		}

		public void ReadField2DUnchecked<T>(YdfDataAccess access, int startSample, int sampleCount, T[,] ttarget, int targetOffset) where T : struct
		{
			ForEachChunk(startSample, sampleCount, (view, first, count, done) => view.ReadField2D<T>(access, first, count, ttarget, targetOffset + done));
		}

		public void WriteFieldUnchecked<T>(YdfDataAccess access, int startSample, int sampleCount, T[] ttarget, int targetOffset) where T : struct
		{
			ForEachChunk(startSample, sampleCount, (view, first, count, done) => view.WriteField<T>(access, ttarget, -1, first, count, targetOffset + done));
		}

		public void WriteField2DUnchecked<T>(YdfDataAccess access, int startSample, int sampleCount, T[,] ttarget, int targetOffset) where T : struct
		{
			ForEachChunk(startSample, sampleCount, (view, first, count, done) => view.WriteField2D<T>(access, ttarget, first, count, targetOffset + done));
		}

		void ForEachChunk(int startSample, int sampleCount, Action<YdfBurstData, int, int, int> action)
		{
			int done = 0;
			while (done < sampleCount)
			{
				int sample = startSample + done;
				int first = sample % samplesPerChunk;
				int count = Math.Min(sampleCount - done, samplesPerChunk - first);
				var view = new YdfBurstData(structure) { RawData = dataChunks[sample / samplesPerChunk] };
				action(view, first, count, done);
				done += count;
			}
		}

		#region Eqality Methods

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public bool Equals(YdfTableData other)
		{
			if (other == null)
				return false;
			// table and burst tables must be in sync in this regard
			if (!structure.Equals(other.structure))
				return false;
			if (this.sampleCount != other.sampleCount)
				return false;
			var sz = dataChunks == null ? 0 : dataChunks.Count;
			var osz = other.dataChunks == null ? 0 : other.dataChunks.Count;
			if (sz != osz) return false;
			for (var i = 0; i < sz; i++)
			{
				// Chunks are compared in position order, so the two tables must also split their
				// data into chunks the same way.
				if (dataChunks[i].CompareTo(other.dataChunks[i]) != 0)
					return false;
			}

			return true;
		}

		#endregion

		internal YdfTableData(YdfSampleStructure structure)
		{
			this.structure = structure;
			// Each chunk holds whole samples only, so a sample never spans two chunks. With a
			// sample size of 1000 bytes this gives 262 samples per chunk; a sample larger than
			// 256kB still gets one sample per chunk.
			samplesPerChunk = (maxChunkSizeInBytes / structure.TotalSampleSize);
			if (samplesPerChunk < 1)
				samplesPerChunk = 1;
			this.sampleCount = 0;
			this.allocSampleCount = 0;
			this.dataChunks = null;
		}

		#region Sample Adding Methods

		/* AddSample adds and fills the existing data view into the table, expands the table if required.
		*/
		internal void AddSample(CALDAREX.Collections.ByteArrayView rawData)
		{
			var newDataRaw = AddSampleAndReturnBuffer();
			// The source view is copied at offset 0 of the new slot; it is expected to match the
			// structure's sample size.
			newDataRaw.Write(0, rawData);
		}

		/* AddSampleAndReturnBuffer creates a new sample and returns the underlying ByteArrayView for reading (and writing).
		 */
		internal CALDAREX.Collections.ByteArrayView AddSampleAndReturnBuffer()
		{
			if (this.sampleCount == this.allocSampleCount)
			{
				var sampleSize = structure.TotalSampleSize;

				// If the allocation count is not a multiple of samplesPerChunk, the last chunk was
				// cut down by ShrinkMemory. It is regrown to full size and its old bytes are
				// copied over before any new chunk is added, which keeps the rule that sample i
				// lives in chunk i / samplesPerChunk.
				if ((this.allocSampleCount % samplesPerChunk) != 0)
				{
					//realloc last chunk
					var last = dataChunks.Count - 1;
					var oldData = dataChunks[last];

					var newsamples = new ByteArrayView(samplesPerChunk * sampleSize);
					newsamples.Write(0, oldData);

					this.dataChunks[last] = newsamples;
					// After the regrow, every chunk is full size again, so the allocation count is
					// the chunk count times samplesPerChunk.
					this.allocSampleCount = (last + 1) * samplesPerChunk;
				}
				else
				{
					//add a new chunk
					if (dataChunks == null)
					{
						dataChunks = new List<ByteArrayView>();
					}
					var newsamples = new ByteArrayView(samplesPerChunk * sampleSize);
					dataChunks.Add(newsamples);
					this.allocSampleCount += samplesPerChunk;
				}
			}

			// The index is taken before the increment, so the returned buffer is the slot of the
			// sample just added.
			var sampleIndex = sampleCount;
			sampleCount++;

			return GetSampleBuffer(sampleIndex);
		}

		#endregion

		#region Data Management Methods

		/* RemoveAllData removes all samples, essentially resetting the table
		*/
		internal void RemoveAllData()
		{
			// The chunk list is cleared but kept, so the next add starts at chunk 0 again through
			// the new-chunk branch.
			this.sampleCount = 0;
			this.allocSampleCount = 0;
			if (this.dataChunks != null)
				this.dataChunks.Clear();
		}


		#endregion


		#region Data accessor

		/* the returned buffer is only valid until the next call to this function.
		 * It is advised to immediately convert the desired subentry into its default struct type if you need to change values.
		 */
		internal CALDAREX.Collections.ByteArrayView GetSampleBuffer(int sampleIndex)
		{
			// The sample is found only by dividing its index by samplesPerChunk. This works only
			// while every chunk except possibly the last holds exactly samplesPerChunk samples.
			var dataChunkIndex = sampleIndex / samplesPerChunk;
			// Indices at or past sampleCount but inside an allocated chunk are not rejected here.
			// Only indices outside the allocated chunks throw.
			if (dataChunkIndex < 0 || dataChunks == null || dataChunkIndex >= dataChunks.Count)
				throw new IndexOutOfRangeException();

			var sampleSize = structure.TotalSampleSize;

			var dataChunk = dataChunks[dataChunkIndex];

			var offset = ((sampleIndex % samplesPerChunk) * sampleSize);
			return new ByteArrayView(dataChunk, offset, sampleSize);
		}

		internal YdfDataView this[int sampleIndex]
		{
			get
			{
				var view = GetSampleBuffer(sampleIndex);
				return new YdfDataView(view, structure, sampleIndex);
			}
		}

		internal void ShrinkMemory()
		{
			if (allocSampleCount == sampleCount)
				return;

			var lastIndex = dataChunks.Count - 1;
			var lastChunk = dataChunks[lastIndex];
			var sampleSize = structure.TotalSampleSize;

			// When sampleCount is an exact multiple of samplesPerChunk this gives 0 bytes and the
			// last chunk becomes empty. AddSampleAndReturnBuffer then sees allocSampleCount %
			// samplesPerChunk == 0 and appends a new chunk after it, so callers should keep that
			// case in mind.
			var bytesInChunk = ((sampleCount % samplesPerChunk) * sampleSize);
			var chunk = new CALDAREX.Collections.ByteArrayView(bytesInChunk);
			chunk.Write(0, lastChunk, 0, bytesInChunk);
			dataChunks[lastIndex] = chunk;

			this.allocSampleCount = sampleCount;
		}

		ulong MemoryUsage()
		{
			var usage = (ulong)allocSampleCount * (ulong)structure.TotalSampleSize;
			return usage;
		}


		#endregion

		#region Properties

		internal YdfSampleStructure Structure
		{
			get
			{
				return structure;
			}
		}

		internal int SampleCount
		{
			get
			{
				return sampleCount;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			var a = obj as YdfTableData;
			if (a == null)
				return false;
			return this.Equals(a);
		}


		#endregion
	}
}
