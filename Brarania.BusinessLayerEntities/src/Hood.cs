/*
 * Turns a hood's build description into the semicolon-separated key=value string kept in
 * QpdParams. GenerateQPDParams chooses one of four layouts from ProductCode, tested in this order:
 * -L-RIGHT, -L-LEFT, IsTShaped, then a plain box. A code matching an earlier test never reaches a
 * later one. Each layout writes its own dimension keys plus numbered side flags W and jacket flags
 * CP taken from the Cover objects in hoodBuildInfo. Every layout then gets the same material,
 * jacket height, hole counts and four hole records. The Is* helpers repeat the ProductCode tests
 * but return false for a null or empty code.
 */
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Linq;
using Welvidor.IRTParams;

namespace Brarania.BusinessLayerEntities
{
    [System.Serializable]
    [DataContract]
    public class Hood : QPDProduct
    {
        /// <summary>
        /// Created by the constructor; GenerateQPDParams reads every dimension, cover and hole from
        /// it.
        /// </summary>
        [DataMember]
        public HoodBuildInfo hoodBuildInfo { get; set; }

        public Hood() : base()
        {
            hoodBuildInfo = new HoodBuildInfo();
        }

        /// <summary>
        /// Rebuilds the string from scratch and overwrites QpdParams on each call. Lengths are
        /// written in millimetres via GetValue, and each flag is 1 when its Cover property is set
        /// and 0 otherwise.
        /// </summary>
        public override string GenerateQPDParams()
        {
            StringBuilder ret = new StringBuilder();
            if (ProductCode.ToUpper().Contains("-L-RIGHT"))
            {
                // Here W adds LengthExtra to Width and WB is Length minus WidthRight: Length 2000,
                // Width 1000, LengthExtra 200 and WidthRight 600 give L=2000;W=1200 and
                // WT=1000;WB=1400.
                ret.Append(string.Format("L={0};W={1};H={2};", hoodBuildInfo.Length.GetValue(LengthUnits.mm), hoodBuildInfo.Width.GetValue(LengthUnits.mm) + hoodBuildInfo.LengthExtra.GetValue(LengthUnits.mm), hoodBuildInfo.Height.GetValue(LengthUnits.mm)));
                ret.Append(string.Format("WT={0};WB={1};", hoodBuildInfo.Width.GetValue(LengthUnits.mm), hoodBuildInfo.Length.GetValue(LengthUnits.mm) - hoodBuildInfo.WidthRight.GetValue(LengthUnits.mm)));  
                // Slots 1 to 6 map Top, LeftSide, LeftHorizontalSide, LeftVerticalSide, Bottom and
                // RightSide; the CP keys use the same mapping for jackets.
                ret.Append(string.Format("W1={0};W2={1};W3={2};W4={3};W5={4};W6={5};", 
                    hoodBuildInfo.Top.hasSide ? 1 : 0, hoodBuildInfo.LeftSide.hasSide ? 1 : 0, hoodBuildInfo.LeftHorizontalSide.hasSide ? 1 : 0, hoodBuildInfo.LeftVerticalSide.hasSide ? 1 : 0, 
                    hoodBuildInfo.Bottom.hasSide ? 1 : 0, hoodBuildInfo.RightSide.hasSide ? 1 : 0)); 
                ret.Append(string.Format("CP1={0};CP2={1};CP3={2};CP4={3};CP5={4};CP6={5};",
                    hoodBuildInfo.Top.hasJackect ? 1 : 0, hoodBuildInfo.LeftSide.hasJackect ? 1 : 0, hoodBuildInfo.LeftHorizontalSide.hasJackect ? 1 : 0, hoodBuildInfo.LeftVerticalSide.hasJackect ? 1 : 0, 
                    hoodBuildInfo.Bottom.hasJackect ? 1 : 0, hoodBuildInfo.RightSide.hasJackect ? 1 : 0));             
            }
            else if (ProductCode.ToUpper().Contains("-L-LEFT"))
            {
                ret.Append(string.Format("L={0};W={1};H={2};", hoodBuildInfo.Length.GetValue(LengthUnits.mm), hoodBuildInfo.Width.GetValue(LengthUnits.mm) + hoodBuildInfo.LengthExtra.GetValue(LengthUnits.mm), hoodBuildInfo.Height.GetValue(LengthUnits.mm)));
                // Mirror of the right-handed layout: WB subtracts WidthLeft, slots 2 to 4 take the
                // right-hand covers and slot 6 takes LeftSide.
                ret.Append(string.Format("WT={0};WB={1};", hoodBuildInfo.Width.GetValue(LengthUnits.mm), hoodBuildInfo.Length.GetValue(LengthUnits.mm) - hoodBuildInfo.WidthLeft.GetValue(LengthUnits.mm)));   
                ret.Append(string.Format("W1={0};W2={1};W3={2};W4={3};W5={4};W6={5};", 
                    hoodBuildInfo.Top.hasSide ? 1 : 0, hoodBuildInfo.RightSide.hasSide ? 1 : 0, hoodBuildInfo.RightHorizontalSide.hasSide ? 1 : 0, hoodBuildInfo.RightVerticalSide.hasSide ? 1 : 0, 
                    hoodBuildInfo.Bottom.hasSide ? 1 : 0, hoodBuildInfo.LeftSide.hasSide ? 1 : 0));    
                ret.Append(string.Format("CP1={0};CP2={1};CP3={2};CP4={3};CP5={4};CP6={5};",
                    hoodBuildInfo.Top.hasJackect ? 1 : 0, hoodBuildInfo.RightSide.hasJackect ? 1 : 0, hoodBuildInfo.RightHorizontalSide.hasJackect ? 1 : 0, hoodBuildInfo.RightVerticalSide.hasJackect ? 1 : 0, 
                    hoodBuildInfo.Bottom.hasJackect ? 1 : 0, hoodBuildInfo.LeftSide.hasJackect ? 1 : 0));             
            }
            else if (IsTShaped())
            {
                // L carries LengthExtra, LT carries Width, and no W key is written; WB is what
                // remains of Length after both wings, so Length 3000, WidthLeft 800 and WidthRight
                // 700 give WB=1500.
                ret.Append(string.Format("L={0};H={1};", hoodBuildInfo.LengthExtra.GetValue(LengthUnits.mm), hoodBuildInfo.Height.GetValue(LengthUnits.mm)));
                ret.Append(string.Format("LT={0};WTR={1};WTL={2};WB={3};", hoodBuildInfo.Width.GetValue(LengthUnits.mm), hoodBuildInfo.WidthRight.GetValue(LengthUnits.mm), hoodBuildInfo.WidthLeft.GetValue(LengthUnits.mm), 
                    hoodBuildInfo.Length.GetValue(LengthUnits.mm) - hoodBuildInfo.WidthLeft.GetValue(LengthUnits.mm) - hoodBuildInfo.WidthRight.GetValue(LengthUnits.mm))); 
                // Eight slots: W8 for Bottom is written first. W1 to W7 then run left vertical,
                // left horizontal, left, top, right, right horizontal and right vertical, and the
                // CP keys follow the same mapping.
                ret.Append(string.Format("W8={0};W1={1};W2={2};W3={3};W4={4};W5={5};W6={6};W7={7};", 
                    hoodBuildInfo.Bottom.hasSide ? 1 : 0, hoodBuildInfo.LeftVerticalSide.hasSide ? 1 : 0, hoodBuildInfo.LeftHorizontalSide.hasSide ? 1 : 0, hoodBuildInfo.LeftSide.hasSide ? 1 : 0, 
                    hoodBuildInfo.Top.hasSide ? 1 : 0, hoodBuildInfo.RightSide.hasSide ? 1 : 0,  hoodBuildInfo.RightHorizontalSide.hasSide ? 1 : 0,  hoodBuildInfo.RightVerticalSide.hasSide ? 1 : 0)); 
                ret.Append(string.Format("CP8={0};CP1={1};CP2={2};CP3={3};CP4={4};CP5={5};CP6={6};CP7={7};",
                    hoodBuildInfo.Bottom.hasJackect ? 1 : 0, hoodBuildInfo.LeftVerticalSide.hasJackect ? 1 : 0, hoodBuildInfo.LeftHorizontalSide.hasJackect ? 1 : 0, hoodBuildInfo.LeftSide.hasJackect ? 1 : 0, 
                    hoodBuildInfo.Top.hasJackect ? 1 : 0, hoodBuildInfo.RightSide.hasJackect ? 1 : 0, hoodBuildInfo.RightHorizontalSide.hasJackect ? 1 : 0, hoodBuildInfo.RightVerticalSide.hasJackect ? 1 : 0));   
            }
            else
            {
                // Plain box with four sides: Bottom is slot 4 and is written first, then LeftSide,
                // Top and RightSide as slots 1 to 3.
                ret.Append(string.Format("L={0};W={1};H={2};", hoodBuildInfo.Length.GetValue(LengthUnits.mm), hoodBuildInfo.Width.GetValue(LengthUnits.mm), hoodBuildInfo.Height.GetValue(LengthUnits.mm)));
                ret.Append(string.Format("W4={0};W1={1};W2={2};W3={3};", 
                    hoodBuildInfo.Bottom.hasSide ? 1 : 0, hoodBuildInfo.LeftSide.hasSide ? 1 : 0, hoodBuildInfo.Top.hasSide ? 1 : 0, hoodBuildInfo.RightSide.hasSide ? 1 : 0));
                ret.Append(string.Format("CP4={0};CP1={1};CP2={2};CP3={3};",
                    hoodBuildInfo.Bottom.hasJackect ? 1 : 0, hoodBuildInfo.LeftSide.hasJackect ? 1 : 0, hoodBuildInfo.Top.hasJackect ? 1 : 0, hoodBuildInfo.RightSide.hasJackect ? 1 : 0));                
            }
            // Codes starting with EVAC get MAT=2 when MaterialForSidesID is the string 71 and
            // MAT=1 otherwise; all other codes copy MaterialID as it is.
            if (ProductCode.ToUpper().StartsWith("EVAC"))
            {
                ret.Append(string.Format("MAT={0};", hoodBuildInfo.MaterialForSidesID == "71" ? "2" : "1"));
            }  
            else
            {
                ret.Append(string.Format("MAT={0};", hoodBuildInfo.MaterialID));
            }
            ret.Append(string.Format("HT={0};", hoodBuildInfo.JacketHeight.GetValue(LengthUnits.mm)));

            // N and NR come from HoodBuildInfo's own counters, independent of the sorting below.
            ret.Append(string.Format("N={0};NR={1};", hoodBuildInfo.CountHoles(), hoodBuildInfo.CountRectangleHoles()));
            // circular holes
            List<Hole> holes = new List<Hole>();
            List<Hole> rectHoles = new List<Hole>();
            // Each of the four holes lands in exactly one list, so the combined list always has
            // four entries and indexes 0 to 3 exist. A diameter at or below 0.00001, as on an
            // all-zero hole, counts as rectangular here.
            if (hoodBuildInfo.Hole1.Diameter > 0.00001) holes.Add(hoodBuildInfo.Hole1); else rectHoles.Add(hoodBuildInfo.Hole1);
            if (hoodBuildInfo.Hole2.Diameter > 0.00001) holes.Add(hoodBuildInfo.Hole2); else rectHoles.Add(hoodBuildInfo.Hole2);
            if (hoodBuildInfo.Hole3.Diameter > 0.00001) holes.Add(hoodBuildInfo.Hole3); else rectHoles.Add(hoodBuildInfo.Hole3);
            if (hoodBuildInfo.Hole4.Diameter > 0.00001) holes.Add(hoodBuildInfo.Hole4); else rectHoles.Add(hoodBuildInfo.Hole4);

            // Round holes come first in their original order, then the rest. For example, with
            // Hole1 rectangular, Hole2 and Hole3 round and Hole4 empty, the order is Hole2, Hole3,
            // Hole1, Hole4, so HD1 describes Hole2.
            holes.AddRange(rectHoles);
            
            // Every record writes all five values whatever its kind, so a round hole still emits
            // its Length and Width and a rectangular one its Diameter.
            ret.Append(string.Format("HD{0}={1};HL{0}={2};HW{0}={3};H{0}X={4};H{0}Y={5};", 1, holes.ElementAt(0).Diameter, holes.ElementAt(0).Length, holes.ElementAt(0).Width, holes.ElementAt(0).PosX, holes.ElementAt(0).PosY));
            ret.Append(string.Format("HD{0}={1};HL{0}={2};HW{0}={3};H{0}X={4};H{0}Y={5};", 2, holes.ElementAt(1).Diameter, holes.ElementAt(1).Length, holes.ElementAt(1).Width, holes.ElementAt(1).PosX, holes.ElementAt(1).PosY));
            ret.Append(string.Format("HD{0}={1};HL{0}={2};HW{0}={3};H{0}X={4};H{0}Y={5};", 3, holes.ElementAt(2).Diameter, holes.ElementAt(2).Length, holes.ElementAt(2).Width, holes.ElementAt(2).PosX, holes.ElementAt(2).PosY));
            ret.Append(string.Format("HD{0}={1};HL{0}={2};HW{0}={3};H{0}X={4};H{0}Y={5};", 4, holes.ElementAt(3).Diameter, holes.ElementAt(3).Length, holes.ElementAt(3).Width, holes.ElementAt(3).PosX, holes.ElementAt(3).PosY));
            
            QpdParams = ret.ToString();
            return QpdParams;
        }

        /// <summary>
        /// Uses the same test as the first branch of GenerateQPDParams, but returns false for a
        /// null or empty code.
        /// </summary>
        public bool IsRightHanded()
        {
            if (!string.IsNullOrEmpty(ProductCode) && ProductCode.ToUpper().Contains("-L-RIGHT"))
            {
                return true;
            }
            return false;
        }

        public bool IsLeftHanded()
        {
            if (!string.IsNullOrEmpty(ProductCode) && ProductCode.ToUpper().Contains("-L-LEFT"))
            {
                return true;
            }
            return false;
        }

        public bool IsTShaped()
        {
            // The test ignores case, so evac-t is excluded like EVAC-T, while any other code
            // ending in -T, such as EVAC-XX-T, counts as T-shaped.
            if (!string.IsNullOrEmpty(ProductCode) && ProductCode.ToUpper().EndsWith("-T") && !ProductCode.ToUpper().Equals("EVAC-T"))
            {
                return true;
            }
            return false;
        }
    }
}
