namespace CALDAREX.Peldetro
{
    /// <include file="PeldetroArrayType.doc.xml" path="PeldetroArrayType/cref[@name='Constructor(PeldetroType, uint)']/*" />
    public class PeldetroArrayType : PeldetroType
    {
        private PeldetroType elementType;
        private ushort elementCount;

        /// <inheritdoc />
        public override bool Equals(PeldetroType other)
        {
            if (!base.Equals(other))
            {
                return false;
            }

            // The cast assumes base.Equals has already rejected types that are not arrays.
            PeldetroArrayType a = (PeldetroArrayType)other;
            if (elementCount != a.elementCount)
            {
                return false;
            }
            if (!elementType.Equals(a.elementType))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Constructor which takes the target type and element count
        /// </summary>
        public PeldetroArrayType(PeldetroType elemType, ushort count)
            : base(PeldetroDataType.ComplexTypes_Start, "", 1.0f, 0)
        {
            // Every array type uses the ComplexTypes_Start tag; two arrays are told apart only by
            // their element type and count, as in Equals.
            dataType = PeldetroDataType.ComplexTypes_Start;
            elementType = elemType;
            if (elementType == null)
            {
                throw new CALDAREX.C4Exception(CALDAREX.ErrorCode.Peldetro_NameTooLong);
            }
            elementCount = count;
            // This must run after elementType and elementCount are set.
            CalculateDataSize();
        }

        /// <inheritdoc />
        public override PeldetroType Clone()
        {
            // Shares the element type instance; it is not cloned in depth.
            PeldetroArrayType arrayType = new PeldetroArrayType(elementType, elementCount);
            return arrayType;
        }

        /// <summary>
        /// Returns the element type of this array
        /// </summary>
        public PeldetroType ElementType
        {
            get { return elementType; }
        }

        /// <summary>
        /// Returns the count of elements in this array
        /// </summary>
        public ushort ElementCount
        {
            get { return elementCount; }
        }

        /// <summary>
        /// recalculates the dataSize variable based on the contents of this
        /// structure
        /// </summary>
        private void CalculateDataSize()
        {
            int elementSize = elementType == null ? 0 : elementType.DataSize;

            // The product is truncated to ushort, so sizes of 65536 bytes or more wrap around.
            dataSize = (ushort)(elementSize * elementCount);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            string rc = elementType.ToString ();
            rc += "[";
            rc += ElementCount.ToString ();
            rc += "]";
            return rc;
        }
    }
}
