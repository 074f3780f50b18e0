/* Stand-in for the CAD host's .NET API: Geometry.Tolerance, the distance under which two points count as equal.
 * A build for the real host references the host's own assemblies in its place.
 */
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
