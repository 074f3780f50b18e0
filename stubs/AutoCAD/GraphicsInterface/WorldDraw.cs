/* Stand-in for the CAD host's .NET API: GraphicsInterface.WorldDraw and WorldGeometry, what the host hands a jig to draw with. */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class WorldDraw
    {
        public abstract WorldGeometry Geometry { get; }
    }

    public abstract class WorldGeometry
    {
        public abstract void PushModelTransform(Matrix3d matrix);

        public abstract void PopModelTransform();

        public abstract void Draw(Entity value);
    }
}
