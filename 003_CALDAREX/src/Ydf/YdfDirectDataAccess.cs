/*
 * Holds, as internal fields with public getters, the burst index, data type, start bit, element
 * and sample sizes in bits, element count and signedness of a field's elements within a sample.
 * Only code in this assembly can set them, and fieldInfo has no public getter.
 */
using CALDAREX.Peldetro;
using CALDAREX.Collections;

namespace CALDAREX.Ydf {
  public struct YdfDirectDataAccess {
    internal int burstIndex;
    internal PeldetroDataType dataType;
    internal int startBitIn;
    internal int elemSizeBits;
    internal int elemCount;
    internal int sampleSizeBits;
    internal bool isSigned;
    internal YdfFieldInfo fieldInfo;

    public int BurstIndex {
      get { return burstIndex;}
    }

    public PeldetroDataType DataType {
      get { return dataType;}
    }

    public int StartBitIn {
      get { return startBitIn; }
    }

    public int ElemSizeBits {
      get { return elemSizeBits; }
    }

    public int ElemCount {
      get { return elemCount; }
    }

    public int SampleSizeBits {
      get { return sampleSizeBits; }
    }

    public bool IsSigned {
      get { return isSigned; }
    }


  }

}
