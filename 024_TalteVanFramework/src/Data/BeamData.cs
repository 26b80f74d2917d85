/*
 * Holds an immutable set of three double values and converts them to and from a PropertyBag under
 * the keys "Beam0", "Beam1" and "Beam2". NaN marks a value as absent: NaN in the third slot means
 * two values, and NaN in all three means undefined. Equality compares the slots with
 * double.Equals.
 */
namespace TalteVan.Framework.Data
{
    using System;
    using TalteVan.Framework.Data.SerializationAttributes;
    using TalteVan.Globals.Persistence;

    public struct BeamData : IPropertyBagSerializable
    {
        private readonly double _beam0;
        private readonly double _beam1;
        private readonly double _beam2;

        public BeamData(double beam0, double beam1, double beam2)
        {
            _beam0 = beam0;
            _beam1 = beam1;
            _beam2 = beam2;
        }

        /// <summary>
        /// Reads the same keys that Serialize writes, so a serialized value round-trips through
        /// Deserialize.
        /// </summary>
        public BeamData(PropertyBag propertyBag)
        {
            _beam0 = propertyBag.GetDouble("Beam0");
            _beam1 = propertyBag.GetDouble("Beam1");
            _beam2 = propertyBag.GetDouble("Beam2");
        }

        public double Beam0
        {
            get { return _beam0; }
        }

        public double Beam1
        {
            get { return _beam1; }
        }

        public double Beam2
        {
            get { return _beam2; }
        }

        /// <summary>
        /// Left out of serialization because it is derived from the three stored values.
        /// </summary>
        [PropertyBagNotSerialized] 
        public bool IsUndefined
        {
            get { return (double.IsNaN(_beam0) && double.IsNaN(_beam1) && double.IsNaN(_beam2)); }
        }

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetDouble("Beam0", _beam0);
            propertyBag.SetDouble("Beam1", _beam1);
            propertyBag.SetDouble("Beam2", _beam2);
            return propertyBag;
        }

        public static BeamData Deserialize(PropertyBag propertyBag)
        {
            return new BeamData(propertyBag);
        }

        public int GetBeamCount()
        {
            // Only the third slot is checked, so (1, 2, NaN) gives 2, while (NaN, 2, 3) still
            // gives 3.
            return double.IsNaN(_beam2) ? 2 : 3;
        }

        public double GetItem(int index)
        {
            switch (index)
            {
                case 0:
                    return _beam0;

                case 1:
                    return _beam1;

                case 2:
                    return _beam2;

                default:
                    // Any index outside 0 to 2 throws.
                    throw new ArgumentException();
            }
        }

        public override bool Equals(object obj)
        {
            return obj is BeamData && this == (BeamData)obj;
        }

        public override int GetHashCode()
        {
            return _beam0.GetHashCode() ^ _beam1.GetHashCode() ^ _beam2.GetHashCode();
        }

        public static bool operator ==(BeamData a, BeamData b)
        {
            // double.Equals treats NaN as equal to NaN, unlike ==, so UndefinedValue ==
            // UndefinedValue is true and matches GetHashCode.
            return a._beam0.Equals(b._beam0) && a._beam1.Equals(b._beam1) && a._beam2.Equals(b._beam2);
        }

        public static bool operator !=(BeamData a, BeamData b)
        {
            return !(a == b);
        }

        public static readonly BeamData UndefinedValue = new BeamData(double.NaN, double.NaN, double.NaN);
    }
}
