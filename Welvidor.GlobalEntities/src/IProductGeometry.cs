/*
 * Contract for a product's placement in 3D: a point and two WPF vectors.
 */
using System.Windows.Media.Media3D;

namespace Welvidor.GlobalEntities
{
    public interface IProductGeometry
    {
        Point3D Position { get; set; }
        Vector3D Normal { get; set; }
        Vector3D Direction { get; set; }
    }
}
