/* Stand-in for the CAD host's .NET API: Geometry.Tolerance, the distance under which two points count as equal. */
namespace Autodesk.AutoCAD.Geometry
{
    public struct Tolerance
    {
        public Tolerance(double equalPoint)
        {
            EqualPoint = equalPoint;
        }

        public static Tolerance Global { get; } = new Tolerance(1e-10);

        public double EqualPoint { get; }
    }
}
