/* Stand-in for the CAD host's .NET API: EditorInput prompt options (message, keywords, base point, input controls).
 * A build for the real host references the host's own assemblies in its place.
 */
using System;
using System.Collections.Generic;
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
        // The global names of the keywords that the prompt offers.
        private readonly List<string> m_GlobalNames = new List<string>();

        public void Add(string globalName)
        {
            m_GlobalNames.Add(globalName);
        }

        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled)
        {
            m_GlobalNames.Add(globalName);
        }
    }

    public abstract class PromptOptions
    {
        // The text that the prompt shows.
        private readonly string m_Message;

        protected PromptOptions(string message)
        {
            m_Message = message;
        }

        public KeywordCollection Keywords { get; } = new KeywordCollection();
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

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }
    }

    public class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message)
            : base(message)
        {
        }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }
    }
}
