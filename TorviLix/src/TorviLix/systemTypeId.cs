namespace TorviLix
{                
    public enum systemTypeId
    {    
        // ANY CHANGE TO THIS FILE SHOULD BE COMMENTED WITH "// systemTypeChanged" STRING        
                                 
        // ANY
        stUnknown = 0x0, 
        stAnyFluid = 0xa,       
        stAnyAir = 0x32,

        // Fluids/fluids air
        stSupplyFluid = 0xb,    // mix or supply fluid
        stReturnFluid = 0xc,
        stColdWater = 0x15,
        stHotWater = 0x16,	    
        stFireHydrant = 0x17,   
        stHotSupplyFluid = 0x18,
        stSprinkler = 0x1f,     
        stSewer = 0x28,
        stSupplyAir = 0x33,
        stExtractAir = 0x34,
        stOutdoorSupply = 0x35,               // fresh air
        stOutdoorExhaust = 0x36,    	    
    };
}
