/* Stand-in for the CAD host's .NET API: Geometry.Vector3d, a direction and length in 3D space. */
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector3d
    {
        public static readonly Vector3d XAxis = new Vector3d(1, 0, 0);
        public static readonly Vector3d YAxis = new Vector3d(0, 1, 0);
        public static readonly Vector3d ZAxis = new Vector3d(0, 0, 1);

        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public Vector3d Negate()
        {
            return new Vector3d(-X, -Y, -Z);
        }

        public Vector3d CrossProduct(Vector3d v)
        {
            return new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        }

        // A vector takes the matrix's linear part only; translation does not move it.
        public Vector3d TransformBy(Matrix3d m)
        {
            return new Vector3d(
                m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z,
                m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z,
                m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z);
        }
    }
}
