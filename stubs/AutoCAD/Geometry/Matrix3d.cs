/* Stand-in for the CAD host's .NET API: Geometry.Matrix3d, a 4x4 transform acting on column vectors. */
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Matrix3d
    {
        // Row-major 4x4 elements; a matrix made with new Matrix3d() holds none and is all zeros.
        private readonly double[] m_Elements;

        public static readonly Matrix3d Identity = FromLinear(1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0);

        private Matrix3d(double[] elements)
        {
            m_Elements = elements;
        }

        /// <summary>
        /// The element reader is internal in this stub, whereas the host's Matrix3d exposes its
        /// row-and-column indexer publicly.
        /// </summary>
        internal double this[int row, int column]
        {
            get { return m_Elements != null ? m_Elements[row * 4 + column] : 0.0; }
        }

        public CoordinateSystem3d CoordinateSystem3d
        {
            get
            {
                return new CoordinateSystem3d(new Point3d(this[0, 3], this[1, 3], this[2, 3]),
                    new Vector3d(this[0, 0], this[1, 0], this[2, 0]),
                    new Vector3d(this[0, 1], this[1, 1], this[2, 1]),
                    new Vector3d(this[0, 2], this[1, 2], this[2, 2]));
            }
        }

        // Returns this * right: the result applies right first, then this.
        public Matrix3d PostMultiplyBy(Matrix3d right)
        {
            double[] e = new double[16];
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += this[r, k] * right[k, c];
                    }
                    e[r * 4 + c] = sum;
                }
            }
            return new Matrix3d(e);
        }

        public static Matrix3d Displacement(Vector3d v)
        {
            return FromLinear(1, 0, 0, 0, 1, 0, 0, 0, 1, v.X, v.Y, v.Z);
        }

        public static Matrix3d Scaling(double factor, Point3d center)
        {
            return AboutPoint(FromLinear(factor, 0, 0, 0, factor, 0, 0, 0, factor, 0, 0, 0), center);
        }

        // Counter-clockwise rotation by angle (radians) about the axis through center (right-hand rule).
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            double len = axis.Length;
            double x = axis.X / len, y = axis.Y / len, z = axis.Z / len;
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            Matrix3d rotation = FromLinear(
                t * x * x + c, t * x * y - s * z, t * x * z + s * y,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c,
                0, 0, 0);
            return AboutPoint(rotation, center);
        }

        // Maps the coordinate system "from" onto "to": a point with coordinates (a, b, c) in "from"
        // goes to the point with the same coordinates in "to".
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            Matrix3d from = FromLinear(fromXAxis.X, fromYAxis.X, fromZAxis.X,
                fromXAxis.Y, fromYAxis.Y, fromZAxis.Y,
                fromXAxis.Z, fromYAxis.Z, fromZAxis.Z,
                fromOrigin.X, fromOrigin.Y, fromOrigin.Z);
            Matrix3d to = FromLinear(toXAxis.X, toYAxis.X, toZAxis.X,
                toXAxis.Y, toYAxis.Y, toZAxis.Y,
                toXAxis.Z, toYAxis.Z, toZAxis.Z,
                toOrigin.X, toOrigin.Y, toOrigin.Z);
            return to.PostMultiplyBy(from.Inverse());
        }

        // Inverse of an affine matrix: the 3x3 part by cofactors, the translation moved back through it.
        private Matrix3d Inverse()
        {
            double a = this[0, 0], b = this[0, 1], c = this[0, 2];
            double d = this[1, 0], e = this[1, 1], f = this[1, 2];
            double g = this[2, 0], h = this[2, 1], i = this[2, 2];
            double det = a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
            if (Math.Abs(det) < 1e-300)
            {
                throw new InvalidOperationException("The matrix is singular.");
            }
            double[] n =
            {
                (e * i - f * h) / det, (c * h - b * i) / det, (b * f - c * e) / det,
                (f * g - d * i) / det, (a * i - c * g) / det, (c * d - a * f) / det,
                (d * h - e * g) / det, (b * g - a * h) / det, (a * e - b * d) / det
            };
            double tx = this[0, 3], ty = this[1, 3], tz = this[2, 3];
            return FromLinear(n[0], n[1], n[2], n[3], n[4], n[5], n[6], n[7], n[8],
                -(n[0] * tx + n[1] * ty + n[2] * tz),
                -(n[3] * tx + n[4] * ty + n[5] * tz),
                -(n[6] * tx + n[7] * ty + n[8] * tz));
        }

        private static Matrix3d AboutPoint(Matrix3d linear, Point3d center)
        {
            Vector3d toCenter = Point3d.Origin.GetVectorTo(center);
            return Displacement(toCenter).PostMultiplyBy(linear).PostMultiplyBy(Displacement(toCenter.Negate()));
        }

        private static Matrix3d FromLinear(double m00, double m01, double m02, double m10, double m11, double m12,
            double m20, double m21, double m22, double tx, double ty, double tz)
        {
            return new Matrix3d(new[]
            {
                m00, m01, m02, tx,
                m10, m11, m12, ty,
                m20, m21, m22, tz,
                0, 0, 0, 1.0
            });
        }
    }
}
