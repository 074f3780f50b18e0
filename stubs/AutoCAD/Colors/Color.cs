/* Stand-in for the CAD host's .NET API: Colors.Color, a colour given by a colour method and an index.
 * Nothing reads a colour back, so the stand-in keeps none.
 */
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByAci = 195
    }

    public sealed class Color
    {
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            return new Color();
        }
    }
}
