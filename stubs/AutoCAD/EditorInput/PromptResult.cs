/* Stand-in for the CAD host's .NET API: EditorInput prompt results (status, keyword text, value) and selection sets. */
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel,
        Error,
        Keyword
    }

    public class PromptResult
    {
        public PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }

        // The keyword that the user gave when Status is Keyword.
        public string StringResult { get; }
    }

    public class PromptPointResult : PromptResult
    {
        public PromptPointResult(PromptStatus status, string stringResult, Point3d value)
            : base(status, stringResult)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        public PromptDoubleResult(PromptStatus status, string stringResult, double value)
            : base(status, stringResult)
        {
            Value = value;
        }

        public double Value { get; }
    }

    public class PromptSelectionResult : PromptResult
    {
        public PromptSelectionResult(PromptStatus status, SelectionSet value)
            : base(status, string.Empty)
        {
            Value = value;
        }

        public SelectionSet Value { get; }
    }

    public abstract class SelectedObject
    {
        public abstract ObjectId ObjectId { get; }
    }

    // The objects that the user selected; the stand-in's editor selects none.
    public abstract class SelectionSet : IEnumerable
    {
        public abstract IEnumerator GetEnumerator();
    }
}
