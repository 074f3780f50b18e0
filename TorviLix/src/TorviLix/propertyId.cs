namespace TorviLix
{
    public enum propertyId
    {
        // Internal property id constants used in _propertiesMap
        // 
        // NOTE: IDs should be kept synchronized with PropertyId enumeration.
        //
        // ANY CHANGE TO THIS LIST SHOULD BE COMMENTED WITH "// propertyIdsChanged" STRING

        none = 0,

        // components
        productCode = 10,
        productCodeAndMarketArea = 11,
        productDescription = 12,
        productDescriptionAndLng = 13,
        manufacturerName = 20,
        resellerName = 21,

        // market locations
        marketArea = 15,

        // common dimensions
        dimensionsAsText = 100,
        length_mm = 101,
        width_mm = 102,
        height_mm = 103,

        // duct
        lengthClass = 170,
        alignmentClass = 171,
        shapeClass = 172,
        bendAnglesAsText = 110,
        bendAngle_deg = 111,
        countOfBranchConnections = 120,

        // mechanical duct resources
        installationPlacementsAsText = 150,
        installationPlacement = 151,
        dpAdjustmentTypeId = 155,

        // mechanical duct
        airQvMin_ls = 201,
        airQvMax_ls = 202,

        // hvac equipment
        ductConnectionSizesAsText = 220,
        ductConnectionShapeId = 221,
        ductConnectionNominalWidth_mm = 222,
        ductConnectionNominalHeight_mm = 223,
        ductConnectionTypeId = 216,
        ductConnectionTypesAsText = 215,

        // accessories
        soundAttenuationAsText = 230,
        soundAttenuationMin_63 = 231,
        soundAttenuationMin_125 = 232,
        soundAttenuationMin_250 = 233,
        soundAttenuationMin_500 = 234,
        soundAttenuationMin_1k = 235,
        soundAttenuationMin_2k = 236,
        soundAttenuationMin_4k = 237,
        soundAttenuationMin_8k = 238,

        // pipe
        pipeConnectionSizesAsText = 320,
        pipeConnectionNominalDiameter_mm = 321,

        // pipe accessories
        liqQvNom_ls = 300,
        liqQvMin_ls = 301,
        liqQvMax_ls = 302,
        liqDpNom_pa = 310,
        waterHeaterDp_kpa = 311,
        heatingUnitDp_kpa = 312,
        coolingUnitDp_kpa = 313,

        // sprinkler
        sprinklerResponseClass = 401,
        sprinklerReleaseTemperature_C = 402,
        sprinklerKfactor = 403,

        // ip classes
        IPclassesAsText = 602,
        IPclass = 603,

        // electrical
        lightSourceName = 601,
        electricActivePower_W = 610,
        electricVoltage_V = 611,
        electricCurrent_A = 612        
    };   
}
