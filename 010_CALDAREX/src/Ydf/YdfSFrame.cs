using CALDAREX.Collections;
using System;

namespace CALDAREX.Ydf
{
   /// <summary>
   /// One data frame of a sample frame: a header followed by a slice of the sample frame data.
   /// </summary>
   public class YdfSFrame
   {
      private YdfFrameCode frameCode;
      private uint sampleFrameId;
      private ushort frameIdx;
      private byte sin;
      private ByteArrayView payload;
      private ByteArrayView data;
      private ByteArrayView header;

      public YdfFrameCode FrameCode => frameCode;
      public uint SampleFrameId => sampleFrameId;
      public ushort FrameIndex => frameIdx;
      public byte Sin => sin;

      public ByteArrayView Header => header;
      public ByteArrayView Data => data;
      public ByteArrayView Payload => payload;

      public YdfSFrame(YdfFrameCode frameCode, int dataSize)
      {
         this.frameCode = frameCode;

         // A first frame has a 6-byte header with no sin byte; later frames add the sin at byte 6.
         int hSize = 7;
         if (frameCode == YdfFrameCode.SFrameFirstCode) {
            hSize = 6;
         }

         payload = new ByteArrayView(hSize + dataSize);
         header = payload.Range(0, hSize);
         data = payload.Range(hSize, dataSize);
      }

      public YdfSFrame(YdfFrameCode frameCode, ByteArrayView payload)
      {
         this.frameCode = frameCode;
         this.payload = payload;

         int hSize = 7;
         if (frameCode == YdfFrameCode.SFrameFirstCode) {
            hSize = 6;
         }

         header = payload.Range(0, hSize);
         // Header and data are views over the given payload, so they are valid only while that
         // buffer is unchanged.
         data = payload.Range(hSize, payload.Length - hSize);

         sampleFrameId = header.Read<uint>(0);
         frameIdx = header.Read<ushort>(4);
         sin = 0;
         if (frameCode != YdfFrameCode.SFrameFirstCode) {
            sin = header.Read<byte>(6);
         }
         else {
            // The first frame has no stored index, and it is always taken as 0.
            frameIdx = 0;
         }
      }
   }
}
