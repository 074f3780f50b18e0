using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welvidor.IRTParams;
using System.Linq;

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
        
        public Length ConnectionSize
        {
	        get
	        {
                string q = "0.0";
                Length ret = new Length();
                Dictionary<string, string> qpdParams = GenerateQpdParamsDic();
                if (qpdParams.TryGetValue("D", out q))
                {
                    decimal connectionSize = 0.0m;
                    if (decimal.TryParse(q, out connectionSize))
                    {
                        ret = new Length(connectionSize, LengthUnits.mm, new Text());
                    }
                }
                else if (qpdParams.TryGetValue("H", out q)) 
                {
                    decimal connectionSize = 0.0m;
                    if (decimal.TryParse(q, out connectionSize))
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

        public string GetInfoText()
        {
            string diameter = "0.0"; // when airflow circular
            string qpdArea = "0.0";
            string width = "0.0";   // when airflow rectangular
            string height = "0.0";
            Dictionary<string, string> qpdParams = GenerateQpdParamsDic();

            if (qpdParams.TryGetValue("D", out qpdArea))
            {
                int c = 1;
                string multiplier = "";
                if (qpdParams.TryGetValue("MDL", out multiplier))
                {
                    int.TryParse(multiplier, out c);
                    if (c <= 0)
                        c = 1;
                }

                diameter = (c > 1) ? c + "xᴓ" + qpdArea : "ᴓ" + qpdArea;
            }
            else if (qpdParams.TryGetValue("B", out width) && qpdParams.TryGetValue("H", out height))
            {
                diameter = height + "x" + width;
            }

            return string.Format("{0}-{1} l/s", diameter, UserGivenReqAirFlow.GetValue(AirFlowUnits.l_per_s_));
        }

        public System.Windows.Media.Media3D.Point3D GetInfoTextLocation()
        {
            double x = this.Position.X;
            double y = this.Position.Y;
            double z = this.Position.Z;

            double info_text_distance = 550.0;
            if (Airside == 0)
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

            double angle = (float)System.Windows.Media.Media3D.Vector3D.AngleBetween(new System.Windows.Media.Media3D.Vector3D(1, 0, 0), Direction);
            // Create auto cad point
            Autodesk.AutoCAD.Geometry.Point3d original = new Autodesk.AutoCAD.Geometry.Point3d(
                x,
                y,
                z);
            // Default text is located in north of the device
            Autodesk.AutoCAD.Geometry.Point3d target = new Autodesk.AutoCAD.Geometry.Point3d(
                x - 200.0,
                y + info_text_distance,
                z + 100.0);
            // Is the text location over 90 degree rotation?
            if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && Direction.Y < 0.01))
            {
                if (ProductCode.ToLower().Contains("cyklo") || ProductCode.ToLower().Contains("fhv-"))
                {
                    info_text_distance = 100.0;
                }
                // Move the text to south
                target = new Autodesk.AutoCAD.Geometry.Point3d(
                    x - 200.0,
                    y - info_text_distance,
                    z + 100.0);
            }
            if (Airside == eAirSide.Extract)
            {
                target = new Autodesk.AutoCAD.Geometry.Point3d(
                    x - 200.0,
                    y - info_text_distance,
                    z + 100.0);
                if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && Direction.Y < 0.01))
                {
                    if (ProductCode.ToLower().Contains("cyklo") || ProductCode.ToLower().Contains("fhv-"))
                    {
                        info_text_distance = 550.0;
                    }
                    target = new Autodesk.AutoCAD.Geometry.Point3d(
                    x - 200.0,
                    y + info_text_distance + 50.0,
                    z + 100.0);
                }
            }
            if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && Direction.Y < 0.01))
            {
                angle -= 180;
            }

            // Move text to correct side
            Autodesk.AutoCAD.Geometry.Matrix3d matrix = new Autodesk.AutoCAD.Geometry.Matrix3d();
            matrix = Autodesk.AutoCAD.Geometry.Matrix3d.Displacement(original.GetVectorTo(target));

            // Rotate text horizontally
            Autodesk.AutoCAD.Geometry.Matrix3d matrix2 = Autodesk.AutoCAD.Geometry.Matrix3d.Rotation(
            (0.017453292519943295 * angle) * ((Direction.Y < 0.0) ? -1 : 1),
            new Autodesk.AutoCAD.Geometry.Vector3d(0, 0, 1),
            original);

            matrix = matrix2.PostMultiplyBy(matrix);
            target = original.TransformBy(matrix);
            return new System.Windows.Media.Media3D.Point3D(target.X, target.Y, target.Z);
        }
    }
}
