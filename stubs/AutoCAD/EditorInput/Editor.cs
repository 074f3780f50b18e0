/* Stand-in for the CAD host's .NET API: EditorInput.Editor, the user's prompts in a document.
 * The stand-in has no user to answer, so every prompt and drag answers Cancel.
 */
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        // The user coordinate system; it starts as the world coordinate system.
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            return new PromptSelectionResult(PromptStatus.Cancel, null);
        }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            return new PromptPointResult(PromptStatus.Cancel, string.Empty, default(Point3d));
        }

        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            return new PromptDoubleResult(PromptStatus.Cancel, string.Empty, 0);
        }

        public PromptResult Drag(Jig jig)
        {
            return new PromptResult(PromptStatus.Cancel, string.Empty);
        }
    }
}
