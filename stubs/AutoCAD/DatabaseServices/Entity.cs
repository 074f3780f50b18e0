/* Stand-in for the CAD host's .NET API: DatabaseServices.Entity and MText, drawable objects and multiline text.
 * A build for the real host references the host's own assemblies in its place.
 */
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum LineWeight
    {
        ByLayer = -1
    }

    public abstract class Entity : DBObject
    {
        private ObjectId m_LayerId;

        public LineWeight LineWeight { get; set; }

        // The stand-in has no drawing settings to copy; the callers set layer and line weight themselves.
        public void SetDatabaseDefaults()
        {
        }

        public void SetLayerId(ObjectId newValue, bool allowHidden)
        {
            m_LayerId = newValue;
        }

        public virtual void TransformBy(Matrix3d transform)
        {
        }
    }

    public class MText : Entity
    {
        public Point3d Location { get; set; }

        public Vector3d Direction { get; set; }

        public double Width { get; set; }

        public double TextHeight { get; set; }

        public string Contents { get; set; }

        public override void TransformBy(Matrix3d transform)
        {
            Location = Location.TransformBy(transform);
            Direction = Direction.TransformBy(transform);
        }
    }
}
