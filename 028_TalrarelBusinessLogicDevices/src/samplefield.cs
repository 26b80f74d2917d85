/*
 * Holds one sample field's index, element count, native name, units name and FieldType. All five
 * are set once in the constructor and can't be changed afterwards.
 */
namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Class to hold sample field information.
    /// </summary>
    public class SampleField
    {
        /// <summary>
        /// The arguments are stored as given, with no checks, so null names or negative counts stay
        /// in the object.
        /// </summary>
        public SampleField(int fieldIndex, int elementCount, string nativeName, string unitsNativeName, FieldType fieldType)
        {
            FieldIndex = fieldIndex;
            ElementCount = elementCount;
            NativeName = nativeName;
            UnitsNativeName = unitsNativeName;
            FieldType = fieldType;
        }
        public int FieldIndex { get; private set; }
        public int ElementCount { get; private set; }
        public string NativeName { get; private set; }
        public string UnitsNativeName { get; private set; }
        public FieldType FieldType { get; private set; }
    }
}
