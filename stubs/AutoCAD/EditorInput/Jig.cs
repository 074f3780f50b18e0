/* Stand-in for the CAD host's .NET API: EditorInput jigs, the drag loop in which the host asks a jig for input (Sampler)
 * and has it draw (WorldDraw). The stand-in's Editor.Drag answers Cancel without running that loop.
 */
namespace Autodesk.AutoCAD.EditorInput
{
    public enum SamplerStatus
    {
        OK,
        NoChange,
        Cancel
    }

    public abstract class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
    }

    public abstract class DrawJig : Jig
    {
        protected abstract bool WorldDraw(GraphicsInterface.WorldDraw draw);
    }

    // What the host hands to Sampler: the point, angle and distance input of the running drag.
    public abstract class JigPrompts
    {
        public abstract PromptPointResult AcquirePoint(JigPromptPointOptions options);

        public abstract PromptDoubleResult AcquireAngle(JigPromptAngleOptions options);

        public abstract PromptDoubleResult AcquireDistance(JigPromptDistanceOptions options);
    }

    public abstract class JigPromptOptions : PromptOptions
    {
        protected JigPromptOptions(string message)
            : base(message)
        {
        }

        public UserInputControls UserInputControls { get; set; }
    }

    public class JigPromptPointOptions : JigPromptOptions
    {
        public JigPromptPointOptions(string message)
            : base(message)
        {
        }
    }

    public class JigPromptAngleOptions : JigPromptOptions
    {
        public JigPromptAngleOptions(string message)
            : base(message)
        {
        }
    }

    public class JigPromptDistanceOptions : JigPromptOptions
    {
        public JigPromptDistanceOptions(string message)
            : base(message)
        {
        }
    }
}
