/* Stand-in for the CAD host's .NET API: Colors.Color, a colour given by a colour method and an index.
 * A build for the real host references the host's own assemblies in its place.
 */
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByAci = 195
    }

    public sealed class Color
    {
        private readonly ColorMethod m_ColorMethod;
        private readonly short m_ColorIndex;

        private Color(ColorMethod colorMethod, short colorIndex)
        {
            m_ColorMethod = colorMethod;
            m_ColorIndex = colorIndex;
        }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            return new Color(colorMethod, colorIndex);
        }
    }
}
