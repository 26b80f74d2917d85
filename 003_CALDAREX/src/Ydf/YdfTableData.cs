using System;
using System.Collections.Generic;
using CALDAREX.Collections;

namespace CALDAREX.Ydf {
  /// <summary>
  /// Samples are stored in fixed-size chunks of up to 64 KiB each, so a sample never straddles two
  /// chunks and the index math stays a plain divide and modulo.
  /// </summary>
  public class YdfTableData : YdfObject {

    private const int maxChunkSizeInBytes = 65536;

    List<ByteArrayView> dataChunks;

    private int sampleCount;
    private int samplesPerChunk; //How many samples per chunk
    private int allocSampleCount; //Allocation level

    YdfSampleStructure structure;

    public YdfTableData(YdfSampleStructure structure)
      : base(structure.name, structure.sin) {

      this.structure = structure;
      // For a 24-byte sample this gives 2730 samples per chunk; a sample larger than 64 KiB still
      // gets one per chunk.
      samplesPerChunk = maxChunkSizeInBytes / structure.TotalSampleSize;
      if (samplesPerChunk < 1)
        samplesPerChunk = 1;

      sampleCount = 0;
      allocSampleCount = 0;
      dataChunks = null;
    }

    public ByteArrayView AddSampleAndReturnBuffer() {
      if (sampleCount == allocSampleCount) {
        //Allocate more data
        int sampleSize = structure.TotalSampleSize;

        // A non-multiple allocation count only follows ShrinkMemory, which trims the last chunk;
        // that chunk is regrown to full size before more samples go into it.
        if ((allocSampleCount % samplesPerChunk) != 0) {
          //We are not adding a new chunk but extending an existing one
          var index = dataChunks.Count;
          var oldChunk = dataChunks[index - 1];

          //Create the larger chunk
          var newChunk = new ByteArrayView(samplesPerChunk * sampleSize);
          newChunk.Write(0, oldChunk);

          //Add it into the collection (replaceing the old)
          dataChunks[index - 1] = newChunk;

          // Recomputed from the chunk count because after a shrink the old count was not a chunk
          // multiple.
          allocSampleCount = index * samplesPerChunk;          
        } else {
          //Adding a whole new chunk
          if (dataChunks == null)
            dataChunks = new List<ByteArrayView>();
          dataChunks.Add(new ByteArrayView(this.samplesPerChunk * sampleSize));
          this.allocSampleCount = this.allocSampleCount + this.samplesPerChunk;

        }
      }
      int currentSample = this.sampleCount;
      sampleCount++;

      // The buffer is a view into chunk storage; a later regrow or shrink replaces the chunk, so
      // earlier views may no longer be backed by the list.
      return this.GetSampleBuffer(currentSample);
    }

    public YdfDataView AddSampleAndReturnDataView() {
      return new YdfDataView(this.AddSampleAndReturnBuffer(), this.structure);
    }

    internal void RemoveAllData() {
      sampleCount = 0;
      allocSampleCount = 0;

      if (dataChunks != null)
        dataChunks.Clear();
    }


    internal ByteArrayView GetSampleBuffer(int sampleIndex) {
      int chunk = sampleIndex / samplesPerChunk;

      // Guards against indexes past the allocated chunks only; an index within the last chunk but
      // at or beyond SampleCount is not rejected.
      if (chunk < 0 || chunk >= dataChunks.Count)
        throw new IndexOutOfRangeException();

      int sampleSize = this.structure.TotalSampleSize;
      var chunkData = dataChunks[chunk];

      int offset = (sampleIndex % samplesPerChunk) * sampleSize;

      return new ByteArrayView(chunkData, offset, sampleSize);
    }

    public YdfDataView this[int sampleIndex] {
      get {
        var dataView = this.GetSampleBuffer(sampleIndex);

        return new YdfDataView(dataView, this.structure);
      }
    }

    //Shrink the memory use by trimming the last chunk to the samples in use
    internal void ShrinkMemory() {
      if (allocSampleCount == sampleCount)
        return; //The structure memory use is minimal currently since all allocated data is used

      //For the last chunk create a new smaller chunk
      var index = dataChunks.Count;
      var oldChunk = dataChunks[index - 1];
      var sampleSize = this.structure.TotalSampleSize;
      // For 10 samples with 4 per chunk this keeps 2 samples' bytes in the last chunk.
      var usedMemory = (sampleCount % samplesPerChunk) * sampleSize;

      var newChunk = new ByteArrayView(usedMemory);
      newChunk.Write(0, oldChunk, usedMemory);

      //Store it in the list again
      dataChunks[index - 1] = newChunk;
      allocSampleCount = this.sampleCount;
    }


    /// <summary>
    /// Counts allocated capacity, not just used samples, so it shrinks only after ShrinkMemory.
    /// </summary>
    ulong MemoryUsage() {
      ulong samples = (ulong)this.allocSampleCount;
      int sampleSize = this.structure.TotalSampleSize;

      return samples * (ulong)sampleSize;
    }

    public YdfSampleStructure Structure {
      get { return this.structure; }  
    }

    public int SampleCount {
      get { return this.sampleCount;  }
    }
  }
}
