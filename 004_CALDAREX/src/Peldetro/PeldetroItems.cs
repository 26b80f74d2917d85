using System;

namespace CALDAREX.Peldetro
{
	/// <summary>
	/// PeldetroType is the base class for other PeldetroTypes.
	/// </summary>
	public class PeldetroType
	{
		protected PeldetroDataType		dataType;
		protected ushort			dataSize;
		string						unitName;
		float						unitMultiplier = 1;


		#region API
		/// <summary>
		/// Constructor for taking optional unit parameters in the constructor.
		/// This constructor is typically used for leaf-types in the tree.
		/// </summary>
		/// <param name="dataType">The datatype of this type.</param>
		/// <param name="dataSize">The size in bytes of this type.</param>
		/// <param name="unitName">A unit name for the type, can be null.</param>
		/// <param name="unitMultiplier">A multiplier to decimal units. 
		/// Typically 1000 for km, 0.001 for mm, 1 for kW and so forth.</param>
		public PeldetroType(PeldetroDataType dataType, ushort dataSize, string unitName, float unitMultiplier)
		{
			this.dataType		= dataType;
			this.dataSize		= dataSize;
			this.unitName		= unitName;
			this.unitMultiplier = unitMultiplier;
		}


		/// <summary>
		/// Constructor that calculates the data size automatically.
		/// </summary>
		/// <param name="dataType">The datatype of this type.</param>
		/// <param name="unitName">A unit name for the type, can be null.</param>
		/// <param name="unitMultiplier">A multiplier to decimal units. 
		/// Typically 1000 for km, 0.001 for mm, 1 for kW and so forth.</param>
		public PeldetroType(PeldetroDataType dataType, string unitName, float unitMultiplier)
		{
			this.dataType		= dataType;
			this.dataSize		= PeldetroHelp.DataSize(dataType);
			this.unitName		= unitName;
			this.unitMultiplier = unitMultiplier;
		}


		/// <summary>
		/// Constructor without unit parameters. 
		/// This constructor will typically be called first in inherited constructors.
		/// </summary>
		/// <param name="dataType">The datatype of this type.</param>
		public PeldetroType(PeldetroDataType dataType)
		{
			this.dataType		= dataType;
			this.dataSize		= PeldetroHelp.DataSize(dataType);
		}


		/// <summary>
		/// Clones the type. Creates a new type object.
		/// </summary>
		public virtual PeldetroType Clone()
		{
			PeldetroType newObject = new PeldetroType(dataType, dataSize, unitName, unitMultiplier);
			return newObject;
		}


		/// <summary>
		/// Returns the basic dataType of this type.
		/// </summary>
		public PeldetroDataType DataType
		{
			get {return dataType;}
		}


		/// <summary>
		/// Returns the normalized (signed) dataType of this type.
		/// </summary>
		public PeldetroDataType NormalizedDataType
		{
			get {return PeldetroDataType_Help.Normalize(dataType);}
		}


		/// <summary>
		/// Returns the data size of a value of this type.
		/// </summary>
		public ushort DataSize
		{
			get {return dataSize;}
		}


		/// <summary>
		/// The unit name of the type.
		/// </summary>
		public string UnitName
		{
			get {return unitName;}
		}


		/// <summary>
		/// Returns the multiplier to decimal units.
		/// </summary>
		public float UnitMultiplier
		{
			get {return unitMultiplier;}
		}


		/// <summary>
		/// A human readable description of the tree.
		/// </summary>
		public override string ToString()
		{
			string ret = PeldetroHelp.TypeName(dataType);
			if (unitName != null  &&  unitName.Length > 0)
			{
				ret += "(";
				ret += unitName;
				float mul = UnitMultiplier;
				if (mul != 1)
				{
					ret += "*";
					ret += mul.ToString();
				}
				ret += ")";
			}
			return ret;
		}
		#endregion

		#region Internal
		internal PeldetroType FindChild(string path, bool suppressException, out int retOffset)
		{
			retOffset = 0;
			// A path such as "a.b[2].c" splits into a, b, 2 and c; brackets and dots are only
			// separators.
			string[] split = path.Split(
				new char[]{'.', '[', ']'},
				StringSplitOptions.RemoveEmptyEntries
				);
			PeldetroType currentType = this;
			for (int j = 0; j < split.Length; j++)
			{
				string part = split[j];
				if (PeldetroDataType_Help.IsArray(currentType.dataType))
				{	// Array type
					PeldetroArrayType at = (PeldetroArrayType)currentType;
					// An index that is not a number, or not less than ElementCount, is rejected;
					// the byte offset grows by index times the element size.
					int arrayOffset = PeldetroConvert.ParseInt(part, -1);
					if (arrayOffset < 0  ||  arrayOffset > 0xffff  ||  arrayOffset >= at.ElementCount)
					{
						if (suppressException)
							return null;
						throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
					}
					PeldetroType elementType	= at.ElementType;
					retOffset			= retOffset + (arrayOffset * elementType.dataSize);
					currentType			= elementType;
				}
				else if (PeldetroDataType_Help.IsStructure(currentType.dataType))
				{
					PeldetroStructureType st = (PeldetroStructureType)currentType;
					int nMemberIndex	= st.IndexOf(part);
					if (nMemberIndex < 0)
					{
						if (suppressException)
							return null;
						throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
					}
					PeldetroMemberDef def	= st[nMemberIndex];
					retOffset			= retOffset + def.offset;
					currentType			= def.memberType;
				}
				else
				{
					if (suppressException)
						return null;
					throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
				}
			}
			return currentType;
		}
		#endregion
	}



	/// <summary>
	/// PeldetroArrayType is a wrapper class for building arrays of types 
	/// that is not native. Eg strings, chars or structures.
	/// The element type must originally be part of the same set.
	/// The types cannot be nested. I.e the element type cannot be a PeldetroArrayType.
	/// </summary>
	public class PeldetroArrayType : PeldetroType
	{
		PeldetroType elementType;
		ushort	elementCount;

		#region API
		/// <summary>
		/// Constructs a new array type without adding it to a PeldetroTypeSet.
		/// </summary>
		public PeldetroArrayType(PeldetroType elemType, ushort elementCount) : base(PeldetroDataType.Array)
		{
			// The base constructor's Array is replaced by ComplexTypes_Start, so an array reports
			// that value as its DataType.
			dataType					= PeldetroDataType.ComplexTypes_Start;
			elementType					= elemType;
			// A null element type throws Peldetro_NameTooLong.
			if (elementType == null)
				throw new C4Exception(ErrorCode.Peldetro_NameTooLong);
			this.elementCount			= elementCount;
			CalculateDataSize();
		}

		/// <summary>
		/// Clones the type. 
		/// </summary>
		public override PeldetroType Clone()
		{
			PeldetroArrayType arr			= new PeldetroArrayType(elementType, elementCount);
			return arr;
		}



		#region Methods: Accessors
		/// <summary>
		/// Provides access to the element type for array types.
		/// </summary>
		public PeldetroType ElementType
		{
			get {return elementType;}
		}

		/// <summary>
		/// Provides the maximum element index of the array.
		/// </summary>
		public ushort ElementCount
		{
			get {return elementCount;}
		}
		#endregion
		#endregion


		#region Internal
		void CalculateDataSize()
		{
			int elemSize	= (elementType == null) ? 0 : elementType.DataSize;
			// The size is truncated to 16 bits; for example 300 elements of 300 bytes (90000)
			// wraps to 24464.
			dataSize		= (ushort)(elemSize * elementCount);
		}
		#endregion
	

		#region implementation of: Object
		/// <summary>
		/// Returns human readable text describing the type.
		/// </summary>
		public override string ToString()
		{
			string ret		= elementType.ToString();
			ret				+= "[";
			ret				+= ElementCount.ToString();
			ret				+= "]";
			return ret;
		}
		#endregion
	}


	/// <summary>
	/// PeldetroBuffer wraps a data buffer with functions for writing and
	/// reading types.
	/// </summary>
	public class PeldetroBuffer : Collections.BinaryStreamBuffer
	{
		int stringBufferPos = -1;

		PeldetroBuffer(int size) : base(size)
		{
		}

		PeldetroBuffer(byte[] buf) : base(buf, 0, buf.Length)
		{
		}

		public PeldetroBuffer(Collections.ByteArrayView buffer) : base(buffer)
		{
			stringBufferPos				= -1;
		}

		public PeldetroBuffer(Collections.ByteArrayView buffer, int stringPos) : base(buffer)
		{
			stringBufferPos				= stringPos;
		}

		public PeldetroBuffer()
		{
		}

	
		#region API
		// -----------------------------------------------------
		/// <summary>
		/// Creates a new PeldetroBuffer from the remaining contents of a YcpPacket.
		/// The returned buffer is read-only.
		/// </summary>
		public static PeldetroBuffer NewReadBufferFromPacket(Ycp.YcpPacket packet)
		{
			int nBytes					= packet.Data.BytesLeft;
			PeldetroBuffer retBuf			= new PeldetroBuffer(packet.Data.ReadByteArray(nBytes));
			return retBuf;
		}


		#region Methods: Read/Write
		/// <summary>
		/// Common implementation for reading names inside type definitions.
		/// </summary>
		public string ReadName()
		{
			Collections.BinaryStreamBuffer stream = this;
			ushort strOffset			= stream.Read<UInt16>();
			// A name is stored as a 16-bit offset to a length byte followed by the characters.
			byte strLength				= stream[strOffset];
			return stream.Data.ReadFixedStringAt(strOffset + 1, strLength);
		}

		/// <summary>
		/// Common implementation for writing names inside type definitions.
		/// </summary>
		public void WriteName(string name)
		{
			// Only buffers built with a string position can take names; the others throw as
			// read-only.
			if (stringBufferPos < 0)
				throw new C4Exception(ErrorCode.Peldetro_BufferIsReadOnly);

			if (name.Length > 255)
				throw new C4Exception(ErrorCode.Peldetro_NameTooLong);

			// Set stringOffset
			this.Write<UInt16>((UInt16) stringBufferPos);

			// Write length of string
			this[stringBufferPos] = (byte) (name.Length + 1);
			stringBufferPos ++;

			// Write string
			Data.WriteFixedStringAt(stringBufferPos, name, name.Length + 1);
			stringBufferPos += name.Length + 1;
		}

		#endregion
		#endregion

	}
}
