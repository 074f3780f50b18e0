/* Stand-in for the CAD host's .NET API: DatabaseServices.Entity and MText, drawable objects and multiline text. */
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum LineWeight
    {
        ByLayer = -1
    }

    public abstract class Entity : DBObject
    {
        public LineWeight LineWeight { get; set; }

        // The stand-in draws nothing: it has no drawing settings to copy and keeps no layer.
        public void SetDatabaseDefaults()
        {
        }

        public void SetLayerId(ObjectId newValue, bool allowHidden)
        {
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

        public ObjectId TextStyleId { get; set; }

        public string Contents { get; set; }

        public override void TransformBy(Matrix3d transform)
        {
            Location = Location.TransformBy(transform);
            Direction = Direction.TransformBy(transform);
        }
    }
}
