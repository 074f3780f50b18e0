/* Stand-in for the CAD host's .NET API: Geometry.CoordinateSystem3d, an origin and three axes. */
namespace Autodesk.AutoCAD.Geometry
{
    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            Origin = origin;
            Xaxis = xAxis;
            Yaxis = yAxis;
            Zaxis = zAxis;
        }

        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis { get; }
    }
}
