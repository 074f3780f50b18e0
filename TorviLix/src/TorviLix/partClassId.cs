/*
 * Numeric class ids for engineering parts, one member per class, grouped by discipline: duct
 * parts, air devices and dampers, piping, sewerage, gas, HVAC equipment, electrical,
 * communications, conduits and trays, automation and a few general classes. Ids compare and
 * convert by a member's number, not by its name or its place in the list.
 */
namespace TorviLix
{          
    /// <summary>
    /// A number that no member carries still casts to this enum without error; Enum.IsDefined is
    /// false for it and ToString gives the number, so (partClassId)0x140 prints 320.
    /// </summary>
    public enum partClassId
    {
        // Engineering part class id constants (ids in this list should be synchronized with server). 
        //
        // ANY CHANGE TO THIS FILE SHOULD BE COMMENTED WITH "// partClassesChanged" STRING        
                
        // control
        pcNone = -1,     // a part, comes from open projects, but is not supported by server library. Control. 
        /// <summary>
        /// pcUnknown is 0, the value that default(partClassId) and an unset field take, so an id
        /// that was never set reads as unknown and not as pcNone.
        /// </summary>
        pcUnknown = 0x0,
        pcRoot = 0xa,
        /// <summary>
        /// PID_HVAC shares 0xa with pcRoot, so the two compare equal and a switch may use only one
        /// of them as a case label; which name ToString gives for 0xa is not fixed.
        /// </summary>
        PID_HVAC = pcRoot,  // partClassesChanged: the search scope over the whole class tree
        pcConnectionNode = 0xb,

        // discipline p (piping):
        pcpHeatRadiator = 0x12d,
        pcpWaterRadiator = 0x12e,
        pcpRadiatorValve = 0x12f,		        
        pcpOtherValve = 0x132,		        
        pcpOtherComponent = 0x133,		        
        pcpOtherDevice = 0x134,         
        pcpWaterPoint = 0x135,         
        pcpSprinkler = 0x136,         
        pcpTank = 0x137,         
        pcpRevitDevice = 0x138,         
        pcpRevitComponent = 0x139,         
        pcpReturnPoint = 0x13a,         
        pcpWaterHeater = 0x13b,         
        pcpFloorHeating = 0x13c,         
        pcpSubStation = 0x13d,	        
        pcpManifold = 0x13e,	        
        pcpPump = 0x13f,
        pcpPipe = 0x141,	        
        pcpElbow = 0x142,		        
        pcpUnion = 0x143,		        
        pcpReducer = 0x144,		        
        pcpPlug = 0x145,		        
        pcpTbranch = 0x146,		        
        pcpXbranch = 0x147,		        
        pcpTap = 0x148,
        pcpFlange = 0x149,
        pcpShuntStation = 0x14a,
        pcpYbranch = 0x14b,		        
        pcpNbranch = 0x14c,		        
        /// <summary>
        /// pcpZoneValve (0x130) and pcpStopValve (0x131) fall between pcpRadiatorValve (0x12f) and
        /// pcpOtherValve (0x132) in value, though they are listed last.
        /// </summary>
        pcpStopValve = 0x131,		        
        pcpZoneValve = 0x130,		        

        // d (duct)

        // air 
        pcdDuct = 0x65,                                                                  
        pcdElbow = 0x66,                                                                  
        pcdUnion = 0x67,                                                                  
        pcdReducer = 0x68,                                                                
        pcdPlug = 0x69,                                                                   
        pcdTbranch = 0x6a,                                                                
        pcdXbranch = 0x6b,                                                                
        pcdTap = 0x6c,                                                                    
        pcdTransition = 0x6d,                                                             
        pcdYbranch = 0x6e,                                                                
        pcdSpart = 0x6f,                                                                  
        pcdNbranch = 0x70,                                                                
        pcdAirSoundDamper = 0xcd,                                                         
        pcdAirOtherComponent = 0xce,                                                      
        pcdAirOutdoorSupplyDevice = 0xcf,                                                 
        pcdAirOutdoorExhaustDevice = 0xd0,                                                
        pcdOtherPart = 0xd1,                                                              
        pcdFan = 0xd2,                                                                    
        pcdCleaningCover = 0xd3,                                                          
        pcdManifold = 0xd4,
                            
        /// <summary>
        /// By value, the fixed-angle elbows run from 0x78 (pcdElbow15) to 0x7c (pcdElbow90) in
        /// steps of 15 degrees, though listed out of order; 0x71 to 0x77 carry no member.
        /// </summary>
        pcdElbow60 = 0x7b,
        pcdElbow45 = 0x7a,
        pcdElbow30 = 0x79,
        pcdElbow15 = 0x78,
        /// <summary>
        /// The air ids from 0xc9 to 0xd4 are split between this duct group (0xcd to 0xd4) and the
        /// accessories group below (0xc9 to 0xcc).
        /// </summary>
        pcdDistributionBox = 0x82,					                                                
        pcdElbow90 = 0x7c,		        

        /// <summary>
        /// These two, 0x353 and 0x354, are the highest values in the enum.
        /// </summary>
        pcSprinklerDesignArea = 0x353,                                  
        pcProvisionOfVoid = 0x354,                                          

        // a (accessories)

        // air
        pcdAirSupplyDevice = 0xc9,
        pcdAirExctractDevice = 0xca,
        pcdAirFlowDamper = 0xcb,
        pcdAirFireDamper = 0xcc,

        // c (hvac equipment)

        // air 
        pcxCoolingBeam = 0x191,
        pcxFanCoilUnit = 0x192,

        // gas
        pcgasDevice = 0x1a5,
        pcgasComponent = 0x1a6,

        // sewerage
        pcsYbranch = 0x171,
        pcsNbranch = 0x172,
        pcsUnion = 0x16b,
        pcsReducer = 0x16c,
        pcsTap = 0x170,
        pcsXbranch = 0x16f,
        pcsTbranch = 0x16e,
        pcsElbow = 0x16a,
        pcsPipe = 0x169,
        pcsPlug = 0x16d,
        pcsSewerComponent = 0x160,
        pcsSewerPoint = 0x15f,             
        pcsOtherDevice = 0x161,    

        // electrical
        pceConnectionBox = 0x1f5,
        pceSocket = 0x1f6,
        pceSwitch = 0x1f7,
        pceLuminaire = 0x1f8,
        pceHeater = 0x1f9,
        pceEquipment = 0x1fa,
        pceOtherDevice = 0x1fb,
        pceSwitchboard = 0x1fc,
        pceCombinationBox = 0x1fd,

        pcgSupportAndHanger = 0x2ef,
        pcgOthers = 0x2ee,

        // communications(telephone etc things)
        pctMainUnits = 0x259,
        pctSubUnits = 0x25a,
        pctSockets = 0x25b,
        pctDevices = 0x25c,
        pctAudioVideo = 0x25d,
        pctSignal = 0x25e,
        pctFireAlarm = 0x25f,
        pctSecurity = 0x260,           
        pctOthers = 0x261,               
        /// <summary>
        /// The conduit ids (0x2db to 0x2e0) lie above the tray ids (0x2bd to 0x2c3) that follow
        /// them in the list.
        /// </summary>
        pccConduitSegment = 0x2db,
        pccConduitBend = 0x2dc,
        pccConduitReducer = 0x2dd,
        pccConduitTBranch = 0x2de,
        pccConduitXBranch = 0x2df,
        pccConduitUnion = 0x2e0,             
        pcrTraySegment = 0x2bd,
        pcrTrayBend = 0x2be,
        pcrTrayReducer = 0x2bf,
        pcrTrayTBranch = 0x2c0,
        pcrTrayXBranch = 0x2c1,
        pcrTrayUnion = 0x2c2,
        pcrTrayVerticalBend = 0x2c3,

        // b (facility management)

        // automation
        pcbaSubStation = 0x28a,
        pcbaController = 0x28b,
        pcbaProbe = 0x28c,
        pcbaActuator = 0x28d,
        pcbaOther = 0x28e,

        pcvInstCodes = 0x321,
        pcvRITextGroups = 0x322,
        pcvRITextFormats = 0x323,
    };   
}
