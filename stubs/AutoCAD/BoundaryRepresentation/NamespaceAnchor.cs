/* Stand-in for the CAD host's .NET API: the BoundaryRepresentation namespace, which QpdService imports but
 * whose types nothing uses, so it holds no public type; the internal class only makes the namespace exist.
 */
namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    internal static class NamespaceAnchor
    {
    }
}
