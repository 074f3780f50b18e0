/*
 * Defines drawing settings as int enums: window class mode, view mode, text alignment, calculation
 * resolution, material property, pen style and pen number.
 */
namespace Qdraw
{
    public enum wndClassModeId
    {
        wcmUseDefault = 0x0,
        wcmUseGiven = 0x1,
        wcmUseNone = 0x2,
    };   

    public enum viewMode
    {       
        vmRendered = 0x0,
        vmWireframe = 0x1,
        vmWireframeDimValues = 0x2,
        wmWireframeDimLabels = 0x3,
        wmRenderedDimValues = 0x4,
        wmRenderedDimLabels = 0x5,
        /// <summary>
        /// These aliases share values with other members (showByParam is 3, onlyBounderies is 1),
        /// so a switch cannot list both and Enum.ToString may return either name.
        /// </summary>
        showByParam = wmWireframeDimLabels,
        onlyBounderies = vmWireframe,
    };   
    
    public enum taFlags
	{	// Text Align flags
		/// <summary>
		/// Values combine bitwise, e.g. taHcenter | taVcenter gives 0x9; taLeft and taBaseline are
		/// 0, so they are what remains when no bit of their group is set.
		/// </summary>
		taLeft		=	0x0,
		taHcenter	=	0x1,
		taRight		=	0x2,
		taBaseline	=	0x0,
		taBottom	=	0x4,
		taTop		=	0x10,
		taVcenter	=	0x8,
		taViewSwap	=	0x20,
	};

    public enum calculationResolution
    {
        crLow = 0,
        crMedium = 1,
        crHi = 2,
    };

    public enum materialProperty
    {
        mpAmbient = 0x1,
        mpDiffuse = 0x2,
        mpSpecular = 0x3,
        mpEmission = 0x4,
    };

    public enum penStyle
    {
        solid      = 0x0,
        dash       = 0x1,  
        dot        = 0x2,  
        dashDot    = 0x3,  
        dashDotDot = 0x4, 
    };

    public enum penNmb
    {
        // Pen nominals (topologic pen association)
        
        line1 = 0x1,      line2 = 0x2,       line3 = 0x3,      line4 = 0x4,
        line5 = 0x5,      line6 = 0x6,       line7 = 0x7,      line8 = 0x8,      
        line9 = 0x9,      line10 = 0xA,      line11 = 0xB,     line12 = 0xC,
        line13 = 0xD,     line14 = 0xE,      line15 = 0xF, 
        hiddenLine = 0x3EA,       
        centerLine = 0x3EC,     
        dimensionSideLine = 0x28,
        dimensionMainLine = 0x3E9,
    };
}
