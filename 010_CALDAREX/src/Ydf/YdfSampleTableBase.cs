using System;
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf
{
   /// <summary>
   /// Base for a table of samples that share one structure; typed field reads and writes go through
   /// accessors from that structure.
   /// </summary>
   public abstract class YdfSampleTableBase : ReadOnlyList<YdfSample>, INamedObject, IYdfObject
   {
      protected internal YdfSampleTableBase(YdfSampleStructure structure)
      {
         this.structure = structure;
      }

      public YdfSampleStructure Structure => structure;

      public int SampleCount => Count;

      public ReadOnlyList<YdfSample> Samples => this;

      public string Name => structure.Name;

      public ushort Sin => structure.Sin;

      protected YdfSampleStructure structure;

      /// <summary> Read Field as Array of structs </summary>
      public T[] ReadField<T>(YdfDataAccess access, int elemIndex = 0, int startSample = 0, int sampleCount = -1) where T : struct
      {
         // A negative count means all samples from startSample to the end, e.g. 100 samples from
         // 30 gives 70.
         if (sampleCount < 0) {
            sampleCount = SampleCount - startSample;
         }
         T[] data = new T[sampleCount];
         ReadField<T>(access, elemIndex, startSample, sampleCount, data, 0);
         return data;
      }

      internal abstract void ReadField<T>(YdfDataAccess access, int elemIndex, int startSample, int sampleCount, T[] ttarget, int targetOffset) where T : struct;

      /// <summary> Read Field as 2D array of structs </summary>
      public T[,] ReadField2D<T>(YdfDataAccess access, int startSample = 0, int sampleCount = -1) where T : struct
      {
         // The second dimension holds every element of the field from the accessor's start element
         // onward.
         if (sampleCount < 0) {
            sampleCount = SampleCount - startSample;
         }
         T[,] data = new T[sampleCount, access.directDataAccess.ElemCount];
         ReadField2D<T>(access, startSample, sampleCount, data, 0);
         return data;
      }

      internal abstract void ReadField2D<T>(YdfDataAccess access, int startSample, int sampleCount, T[,] ttarget, int targetOffset) where T : struct;

      /// <summary> Write Field with array of structs as data source </summary>
      /// <param name="access">Prefetched accessor from YdfSampleStructure.GetFieldAccess</param>
      /// <param name="sourceData">Array of structs to be copied to data structure</param>
      /// <param name="elemIndex">Write to Nth element of a field if field has more than one element per sample</param>
      /// <param name="startSample">First sample index to write. 0 = first sample in this DataTable</param>
      /// <param name="sampleCount">Number of samples to write. -1 = all remaining to the end of this DataTable</param>
      public abstract void WriteField<T>(YdfDataAccess access, T[] sourceData, int elemIndex = 0, int startSample = 0, int sampleCount = -1, int sourceOffset = 0) where T : struct;

      /// <summary> Write Field with 2D array of structs as data source </summary>
      /// <param name="access">Prefetched accessor from YdfSampleStructure.GetFieldAccess</param>
      /// <param name="sourceData">Array of structs to be copied to data structure</param>
      /// <param name="startSample">First sample index to write. 0 = first sample in this DataTable</param>
      /// <param name="sampleCount">Number of samples to write. -1 = all remaining to the end of this DataTable</param>
      public abstract void WriteField2D<T>(YdfDataAccess access, T[,] sourceData, int startSample = 0, int sampleCount = -1, int sourceOffset = 0) where T : struct;
   }
}
