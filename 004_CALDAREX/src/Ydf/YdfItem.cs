namespace CALDAREX.Ydf
{
	using CALDAREX.Peldetro;
	using CALDAREX.Collections;

	// The most simple access structure to a field.
	// (Only has direct access without unit conversion.)
	public struct YdfDirectDataAccess
	{
		// Burst index in the Ydf file, always 0. 
		// This is for the future YDF/YBF files with multi-burst structures.
		internal int burstIndex;
		
		// Field data type.
		internal PeldetroDataType dataType;
		
		// The start bit offset in a sample struture.
		internal int startBitIn;

		// Element size in bits.
		internal int elemSizeBits;

		// Element count. Cannot be less than 1,
		internal int elemCount;

		// The total bit size of a sample.
		internal int sampleSizeBits;

		// Is the type of this field signed?
		internal bool isSigned;

		// Miscellaneous of field info. Do not use.
		internal YdfFieldInfo fieldInfo;


		public int BurstIndex
		{
			get { return this.burstIndex; }
		}

		public PeldetroDataType DataType
		{
			get { return this.dataType; }
		}

		public int StartBitIn
		{
			get { return this.startBitIn; }
		}

		public int ElemSizeBits 
		{
			get { return this.elemSizeBits; }
		}

		public int ElemCount 
		{
			get { return this.elemCount; }
		}

		public int SampleSizeBits  
		{
			get { return this.sampleSizeBits; }
		}

		public bool IsSigned 
		{
			get { return this.isSigned; }
		}
	}

	// The raw YDF data structures to a field in a YDF structure
	public struct YdfDataAccess
	{
		// Access information.
		internal YdfDirectDataAccess directDataAccess;

		// Conversion information.
		internal PeldetroUnitConversion conversion;

		public YdfDirectDataAccess DirectDataAccess
		{
			get { return this.directDataAccess; }
		}

		
		public PeldetroUnitConversion Conversion
		{
			get { return this.conversion; }
		}
	}

	// The object that in the YDF file.
	// Has certain useful methods that use YDF data struct object.
	public class YdfObject : NamedObject
	{
		// sample index
		internal ushort sin;

		public ushort Sin
		{
			get { return this.sin; }
		}
		internal YdfObject(string name, ushort sin)
			: base(name)
		{
			this.sin = sin;
		}
		
		internal YdfObject(string name)
			: base(name)
		{
			this.sin = 0;
		}
	}
}
