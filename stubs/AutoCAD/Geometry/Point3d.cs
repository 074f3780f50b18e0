/* Stand-in for the CAD host's .NET API: Geometry.Point3d, a point in 3D space. */
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public static readonly Point3d Origin = new Point3d(0, 0, 0);

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3d Add(Vector3d v)
        {
            return new Point3d(X + v.X, Y + v.Y, Z + v.Z);
        }

        public Point3d Subtract(Vector3d v)
        {
            return new Point3d(X - v.X, Y - v.Y, Z - v.Z);
        }

        public Vector3d GetVectorTo(Point3d p)
        {
            return new Vector3d(p.X - X, p.Y - Y, p.Z - Z);
        }

        public Point3d TransformBy(Matrix3d m)
        {
            return new Point3d(
                m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z + m[0, 3],
                m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z + m[1, 3],
                m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z + m[2, 3]);
        }

        /// <summary>
        /// The stub's only operator; AutoCAD's Point3d also overloads adding and subtracting a
        /// vector, which here go only through Add and Subtract.
        /// </summary>
        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return b.GetVectorTo(a);
        }
    }
}
