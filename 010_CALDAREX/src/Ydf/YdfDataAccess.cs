using CALDAREX.Peldetro;


namespace CALDAREX.Ydf
{
    /// <summary>A structure to define data access and conversion to a data unit.</summary>

    public struct YdfDataAccess
    {
        /// <summary>
        /// A struct, so copies passed to methods can be narrowed to one element without changing
        /// the caller's value.
        /// </summary>
        internal YdfDirectDataAccess directDataAccess;
        internal PeldetroUnitConversion conversion;

        /// <summary>Direct access to the underlying YdfDataAccess structure.</summary>
        public YdfDirectDataAccess DirectDataAccess
        {
            // Returns a copy; changing it does not change this access.
            get { return directDataAccess; }
        }

        /// <summary>Direct access to the unit conversion information.</summary>
        public PeldetroUnitConversion Conversion
        {
            get { return conversion; }
            set { conversion = value; }
        }

        /// <summary>Returns the field information about reading a YDF field.</summary>
        public YdfFieldInfo Field
        {
            get { return directDataAccess.fieldInfo; }
        }

        /// <summary>Is true, if this is a null access, that does not actually read from or write into fields.</summary>
        public bool IsNull
        {
            // A NoData access reads from and writes to no field.
            get { return directDataAccess.dataType == PeldetroDataType.NoData; }
        }
    }
}
