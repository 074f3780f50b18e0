/*
 * Defines the catalogue item base type and the codes used to classify it. ProductItem carries an
 * ID, a product code, an ItemType and a partClassId, plus child items that form a tree. Subclasses
 * such as sizes and families set Type in their constructors. Identity is the ID: Equals, ==, !=
 * and GetHashCode all go through it unless a subclass overrides Equals.
 */
using System;
using System.Collections.Generic;

namespace Welvidor.GlobalEntities
{
    public enum ItemType
    {
        Undefined = Unknown, MainCategory = ProductGroup, Database = Manufacturer,
        /// <summary>
        /// Unknown is pinned at -1 so the rest count up from 0: Discipline is 0, ProductClass is 1
        /// and ProductSize is 5.
        /// </summary>
        Unknown = -1,
        Discipline, //제품군
        ProductClass, //제품
        Manufacturer, //제조사
        ProductGroup, //품목군
        ProductFamily, //제품군
        ProductSize // 제품 규격
    }

    /// <summary>
    /// Values are grouped by hundreds per trade, e.g. 101 to 124 for duct parts and 501 to 508 for
    /// electrical parts, with gaps between groups.
    /// </summary>
    public enum partClassId
    {
        pcUnknown = 0,
        UNDEFINED = -1, PCC_HOODS = pcdOtherPart, PCC_AIRTERMINALS = pcdAirSupplyDevice, PCC_EXHAUSTAIRTERMINALS = pcdAirExctractDevice,
        pcRoot = 10,
        
        //덕트 173
        pcdDuct = 101,
        pcdElbow = 102,
        pcdUnion = 103,
        pcdReducer = 104,
        pcdPlug = 105,
        pcdTbranch = 106,
        pcdXbranch = 107,
        pcdTap = 108,
        pcdTransition = 109,
        pcdYbranch = 110,
        pcdSpart = 111,
        /// <summary>
        /// The angle-specific elbows sit apart from pcdElbow at 120 to 124, so 112 to 119 are
        /// unused.
        /// </summary>
        pcdElbow15 = 120,
        pcdElbow30 = 121,
        pcdElbow45 = 122,
        pcdElbow60 = 123,
        pcdElbow90 = 124,

        //덕트 기구류 793
        pcdAirSupplyDevice = 201,
        pcdAirExctractDevice = 202,
        pcdAirFlowDamper = 203,
        pcdAirFireDamper = 204,
        pcdAirSoundDamper = 205,
        pcdAirOtherComponent = 206,
        pcdAirOutdoorSupplyDevice = 207,
        pcdAirOutdoorExhaustDevice = 208,
        pcdOtherPart = 209,
        pcdFan = 210,
        pcdCleaningCover = 211,

        //배관 395
        pcpHeatRadiator = 301,
        pcpWaterRadiator = 302,
        pcpRadiatorValve = 303,
        pcpZoneValve = 304,
        pcpStopValve = 305,
        pcpOtherValve = 306,
        pcpOtherComponent = 307,
        pcpOtherDevice = 308,
        pcpWaterPoint = 309,
        pcpSprinkler = 310,
        pcpTank = 311,
        pcpRevitDevice = 312,
        pcpRevitComponent = 313,
        pcpReturnPoint = 314,
        pcpWaterHeater = 315,
        pcpFloorHeating = 316,
        pcpSubStation = 317,

        //배관 류
        pcpPipe = 321,
        pcpElbow = 322,
        pcpUnion = 323,
        pcpReducer = 324,
        pcpPlug = 325,
        pcpTbranch = 326,
        pcpXbranch = 327,
        pcpTap = 328,

        //위생배관 391
        pcsSewerPoint = 351,
        pcsSewerComponent = 352,
        pcsOtherDevice = 353,

        //위생배관 류
        pcsPipe = 361,
        pcsElbow = 362,
        pcsUnion = 363,
        pcsReducer = 364,
        pcsPlug = 365,
        pcsTbranch = 366,
        pcsXbranch = 367,
        pcsTap = 368,

        //특수배관 483
        pcxCoolingBeam = 401,
        
        //가스배관 591
        pcgasDevice = 421,
        pcgasComponent = 422,

        //전력 990
        pceConnectionBox = 501,
        pceSocket = 502,
        pceSwitch = 503,
        pceLuminaire = 504,
        pceHeater = 505,
        pceEquipment = 506,
        pceOtherDevice = 507,
        pceSwitchboard = 508,
        
        //설비일반 1683
        pctMainUnits = 601,
        pctSubUnits = 602,
        pctSockets = 603,
        pctDevices = 604,
        pctAudioVideo = 605,
        pctSignal = 606,
        pctFireAlarm = 607,
        pctSecurity = 608,
        pctOthers = 609,

        //BAS 1877
        pcbaSubStation = 650,
        pcbaController = 651,
        pcbaProbe = 652,
        pcbaActuator = 653,
        pcbaOther = 654,

        //케이블트레이 991
        pcrTraySegment = 701,
        pcrTrayBend = 702,
        pcrTrayReducer = 703,
        pcrTrayTBranch = 704,
        pcrTrayXBranch = 705,
        pcrTrayUnion = 706,

        //기타분류 1980
        pcgOthers = 750,
        
        //코드 2364
        pcvInstCodes = 801,
        pcvRITextGroups = 802,
        pcvRITextFormats = 803,
        pcSprinklerDesignArea = 851,
        pcProvisionOfVoid = 852
    }

    public class ProductItem
    {
        public string ID { get; set; }
        public string ProductCode { get; set; }
        public ItemType Type { get; set; }
        /// <summary>
        /// When unset, this is pcUnknown, because that member has the value 0.
        /// </summary>
        public partClassId PartClassID { get; set; }
        public IEnumerable<ProductItem> SubProductItems { get; set; }

        public ProductItem()
        {
            // Subclasses that do not set Type, such as ProductCategory and ProductManufacturer,
            // keep Unknown.
            Type = ItemType.Unknown;
            // Starts as an empty list, so callers can enumerate it without a null check unless it
            // is reassigned.
            SubProductItems = new List<ProductItem>();
        }

        public override bool Equals(object obj)
        {
            if (obj is ProductItem)
            {
                ProductItem parsedObj = obj as ProductItem;
                // Compares IDs only, by string equality. Two items whose ID is still null count as
                // equal, and so do items of different subclasses that share an ID.
                return this.ID == parsedObj.ID;
            }

            return false;
        }

        public static bool operator ==(ProductItem left, ProductItem right)
        {
            // Casting to object avoids calling this operator recursively; two nulls are equal, and
            // null never equals an instance.
            if ((object)left == null)
            {
                return (object)right == null;
            }

            // Equals is virtual, so when a ProductManufacturer is on the left this compares Name
            // instead of ID.
            return left.Equals(right);
        }

        public static bool operator !=(ProductItem left, ProductItem right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            // ID must be set before an item goes into a hash set or is used as a dictionary key,
            // since hashing a null ID throws.
            return this.ID.GetHashCode();
        }
    }
}
