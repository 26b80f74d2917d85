// Stand-in for DotNumerics.LinearAlgebra.Vector and VectorType (DotNumerics library): a real
// row or column vector, only the members this project calls; the work is done by
// MathNet.Numerics.
using MathNet.Numerics.LinearAlgebra;

namespace DotNumerics.LinearAlgebra
{
    public enum VectorType
    {
        Row,
        Column
    }

    public class Vector
    {
        internal Vector<double> V;

        public VectorType Type { get; private set; }

        internal Vector(VectorType type, Vector<double> v)
        {
            Type = type;
            V = v;
        }

        public Vector(int length) : this(VectorType.Column, length)
        {
        }

        public Vector(VectorType type, int length)
        {
            Type = type;
            V = Vector<double>.Build.Dense(length);
        }

        public double this[int index]
        {
            get { return V[index]; }
            set { V[index] = value; }
        }

        public double DotProduct(Vector other)
        {
            return V.DotProduct(other.V);
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector(a.Type, a.V + b.V);
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector(a.Type, a.V - b.V);
        }

        public static Vector operator *(Vector a, double s)
        {
            return new Vector(a.Type, a.V * s);
        }
    }
}
