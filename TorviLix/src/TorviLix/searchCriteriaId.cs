namespace TorviLix
{
    public enum searchCriteriaId
    {                                             
        // ANY CHANGE TO THIS LIST SHOULD BE COMMENTED WITH "// searchCriteriaIdsChanged" STRING
        //
        // ids in this list should be synchronized with SearchCriteriaId id list at server side.

        scUnknown = 0,      
        scProductCode = 1,
        scDescription = 2,
        scCodeOrDesc = 3,
        scAirQv = 4,
        scAirDp = 5,
        scAirLpA = 6,
        scInstallationPlace = 7,
        scConnectionSize = 8,
        scIsDpAdjustable = 9,
        scSoundAttenuation = 10,
        scIPclass = 11,
        scLength = 12,
        scWidth = 13,
        scHeight = 14,
        scLiqQv = 15,
        scLiqDp = 16,
        scManufacturer = 17,
        scFamilyHasAttribute = 18,
        scFamilyHasTextValue = 19,
    };               
}
