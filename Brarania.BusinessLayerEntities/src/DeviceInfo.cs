/*
 * Describes an air device with airflows, pressure drop, sizes and flags, on top of the product
 * data it inherits, and derives display values from its parameter string. ConnectionSize and
 * GetInfoText both read the dictionary from GenerateQpdParamsDic and try the D entry first, so
 * they follow the stored parameters rather than the Width, Length and Height properties.
 * GetInfoTextLocation picks a label distance from Airside and ProductCode, sends the label north
 * or south depending on Direction, and rotates that offset about Position. Only the properties
 * marked DataMember belong to the data contract; the constructor gives the others default
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welvidor.IRTParams;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

using Vector3D = System.Windows.Media.Media3D.Vector3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Brarania.BusinessLayerEntities
{
    [System.Serializable]
    [DataContract]
    public class DeviceInfo : QPDProduct
    {
        #region Parameters

        public AirFlow MaxAirflow { get; set; }
        public AirFlow MinAirflow { get; set; }
        public Pressure PressureDrop { get; set; } //0.0 Pa

        /// <summary>
        /// When true, GenerateQPDParams appends CAT=0 to the string it returns; this flag is not
        /// part of the data contract.
        /// </summary>
        public bool CATMode0 { get; set; }
        [DataMember]
        public eAirSide Airside { get; set; }
        [DataMember]
        public AirFlow UserGivenReqAirFlow { get; set; } // l/s
        [DataMember]
        public AirFlow SpecificAirFlow { get; set; }
        [DataMember]
        public string NumberOfConnections { get; set; }
        [DataMember]
        public int NumberOfCassettes { get; set; } //-1 not needed
        
        /// <summary>
        /// Returns millimetres parsed from D, or from H only when D is absent, so D=160 gives 160
        /// mm even if H is also present; a value that does not parse, or a missing key, yields the
        /// default new Length().
        /// </summary>
        public Length ConnectionSize
        {
	        get
	        {
                string value = "0.0";
                Length ret = new Length();
                Dictionary<string, string> qpdParams = GenerateQpdParamsDic();
                if (qpdParams.TryGetValue("D", out value))
                {
                    decimal connectionSize = 0.0m;
                    if (decimal.TryParse(value, out connectionSize))
                    {
                        ret = new Length(connectionSize, LengthUnits.mm, new Text());
                    }
                }
                else if (qpdParams.TryGetValue("H", out value)) 
                {
                    decimal connectionSize = 0.0m;
                    if (decimal.TryParse(value, out connectionSize))
                    {
                        ret = new Length(connectionSize, LengthUnits.mm, new Text());
                    }
                }

                return ret;
	        }
        }

        public Length Width { get; set; } // 0.0 mm
        public Length Length { get; set; } // 0.0 mm
        public Length Height { get; set; } // 0.0 mm
        public bool IsAdditionalText { get; set; }
        [DataMember]
        public bool IsLockedDp { get; set; } // locked, do not recalculate pressure drop, because of user has changed the values.

        #endregion

        /// <summary>
        /// Every AirFlow, Pressure and Length starts as a fresh instance, so GetInfoText can call
        /// GetValue on UserGivenReqAirFlow without a prior assignment.
        /// </summary>
        public DeviceInfo() : base()
        {
            MaxAirflow = new AirFlow();
            MinAirflow = new AirFlow();
            PressureDrop = new Pressure();// 0.0Pa
            Width = new Length();
            Length = new Length();
            Height = new Length();
            NumberOfCassettes = -1;
            UserGivenReqAirFlow = new AirFlow();
            SpecificAirFlow = new AirFlow();
            CATMode0 = false;
        }

        /// <summary>
        /// The CAT suffix is added only to the returned copy and never written back to QpdParams,
        /// so repeated calls do not stack it.
        /// </summary>
        public override string GenerateQPDParams()
        {
            if (CATMode0)
            {
                return QpdParams + ";CAT=0;";
            }
            else
            {
                return QpdParams;
            }
        }

        /// <summary>
        /// Builds a label of the form size-airflow l/s: D=125 with MDL=2 gives 2xᴓ125, D=125 alone
        /// gives ᴓ125, and with no D, B or H the size stays 0.0.
        /// </summary>
        public string GetInfoText()
        {
            string diameter = "0.0"; // when airflow circular
            string qpdDiameter = "0.0";
            string width = "0.0";   // when airflow rectangular
            string height = "0.0";
            Dictionary<string, string> qpdParams = GenerateQpdParamsDic();

            if (qpdParams.TryGetValue("D", out qpdDiameter))
            {
                int count = 1;
                string multiplier = "";
                if (qpdParams.TryGetValue("MDL", out multiplier))
                {
                    // A failed parse sets count to 0, which the next check resets to 1, so MDL=abc
                    // or MDL=0 both show a single ᴓ.
                    int.TryParse(multiplier, out count);
                    if (count <= 0)
                        count = 1;
                }

                diameter = (count > 1) ? count + "xᴓ" + qpdDiameter : "ᴓ" + qpdDiameter;
            }
            else if (qpdParams.TryGetValue("B", out width) && qpdParams.TryGetValue("H", out height))
            {
                // Height comes first, so H=200 and B=300 give 200x300; if only one of B and H
                // exists the size stays 0.0.
                diameter = height + "x" + width;
            }

            return string.Format("{0}-{1} l/s", diameter, UserGivenReqAirFlow.GetValue(AirFlowUnits.l_per_s_));
        }

        public Point3D GetInfoTextLocation()
        {
            double x = Position.X;
            double y = Position.Y;
            double z = Position.Z;

            // Later checks override earlier ones, so an rh- device uses 450 even on the supply
            // side, and a supply grille uses 250.
            double info_text_distance = 550.0;
            if (Airside == eAirSide.Supply)
            {
                info_text_distance = 400.0;
            }
            if (ProductCode.ToLower().Contains("rv-"))
            {
                info_text_distance = 200.0;
            }
            if (ProductCode.ToLower().Contains("spigot") || ProductCode.ToLower().Contains("grille"))
            {
                info_text_distance = 250.0;
            }
            if (ProductCode.ToLower().Contains("rh-") || ProductCode.ToLower().Contains("fhv-") || ProductCode.ToLower().Contains("fhc-"))
            {
                info_text_distance = 450.0;
            }

            // AngleBetween is unsigned and lies between 0 and 180 degrees, so Direction (0,1,0)
            // and (0,-1,0) both give 90; the Y test below treats the near-90 case with Y under
            // 0.01 as flipped.
            double angle = (float)Vector3D.AngleBetween(new Vector3D(1, 0, 0), Direction);
            // Create auto cad point
            Point3d original = new Point3d(
                x,
                y,
                z);
            // Default text is located in north of the device
            Point3d target = new Point3d(
                x - 200.0,
                y + info_text_distance,
                z + 100.0);
            // Is the text location over 90 degree rotation?
            if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && Direction.Y < 0.01))
            {
                // When flipped, cyklo and fhv- codes replace the distance chosen above with 100.
                if (ProductCode.ToLower().Contains("cyklo") || ProductCode.ToLower().Contains("fhv-"))
                {
                    info_text_distance = 100.0;
                }
                // Move the text to south
                target = new Point3d(
                    x - 200.0,
                    y - info_text_distance,
                    z + 100.0);
            }
            // Extract devices reverse the default and place the label south of the device.
            if (Airside == eAirSide.Extract)
            {
                target = new Point3d(
                    x - 200.0,
                    y - info_text_distance,
                    z + 100.0);
                // A flipped extract device goes north again, 50 beyond its distance; cyklo and
                // fhv- reset that distance to 550, giving y+600.
                if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && Direction.Y < 0.01))
                {
                    if (ProductCode.ToLower().Contains("cyklo") || ProductCode.ToLower().Contains("fhv-"))
                    {
                        info_text_distance = 550.0;
                    }
                    target = new Point3d(
                    x - 200.0,
                    y + info_text_distance + 50.0,
                    z + 100.0);
                }
            }
            // A flipped angle is brought back by 180, so Direction (-1,0,0) gives 180, becomes 0,
            // and the offset is used without rotation.
            if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && Direction.Y < 0.01))
            {
                angle -= 180;
            }

            // Move text to correct side
            Matrix3d matrix = Matrix3d.Displacement(original.GetVectorTo(target));

            // Rotate text horizontally
            Matrix3d matrix2 = Matrix3d.Rotation(
            (0.017453292519943295 * angle) * ((Direction.Y < 0.0) ? -1 : 1),
            new Vector3d(0, 0, 1),
            original);

            // PostMultiplyBy gives matrix2 times matrix, so the point is displaced first and then
            // rotated about original; a supply device with Direction (0,1,0) turns the offset
            // (-200, 400) by 90 degrees, ending at (x-400, y-200, z+100).
            matrix = matrix2.PostMultiplyBy(matrix);
            target = original.TransformBy(matrix);
            return new Point3D(target.X, target.Y, target.Z);
        }
    }
}
