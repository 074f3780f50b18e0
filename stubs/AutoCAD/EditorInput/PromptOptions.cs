/* Stand-in for the CAD host's .NET API: EditorInput prompt options (message, keywords, base point, input controls).
 * The stand-in's editor answers every prompt with Cancel, so it keeps neither message nor keywords.
 */
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    [Flags]
    public enum UserInputControls
    {
        NullResponseAccepted = 1,
        Accept3dCoordinates = 2,
        UseBasePointElevation = 4,
        GovernedByUCSDetect = 8
    }

    public class KeywordCollection
    {
        public void Add(string globalName)
        {
        }

        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled)
        {
        }
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message)
        {
        }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }
    }

    public class PromptSelectionOptions
    {
        public bool SingleOnly { get; set; }

        public bool SinglePickInSpace { get; set; }

        public string MessageForAdding { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message)
            : base(message)
        {
        }
    }

    public class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message)
            : base(message)
        {
        }
    }
}
