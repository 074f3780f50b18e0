/*
 * Lists the profile, profile point and solid kinds of the Qmodel namespace, plus build flags.
 */
namespace Qmodel
{
    public enum profileTypeId
    {
        prCurve = 0x0,     // No Shape
        prCircle = 0x1,    // circle
        prPolygon = 0x2,
        prRectangle = 0x3,
    };

    public enum profilePointTypeId
    {
        ppSharpCorner = 0x0,
        ppArcByRadius = 0x1,
        ppArcByHeight = 0x2,
        ppCenterPoint = 0x3
    };

    public enum solidTypeId
    {
	    solidUnknown    = 0x0,
	    solidExtrusion  = 0x1,
	    solidBlend      = 0x2,
        solidRevolve    = 0x3,
        solidSweep      = 0x4,
    };

    public enum solidBuildFlags
    {
	    /// <summary>
	    /// Values are distinct powers of two, so they can be ORed, e.g. 0x1 | 0x4 is 0x5.
	    /// </summary>
	    bfPurgeUnreferencedVariables	=	0x1,
	    bfDropAllCatUserItems			=	0x2,
	    bfDropAllNotExistingItems		=	0x4,
    };
}
