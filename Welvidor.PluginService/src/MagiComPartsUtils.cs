/*
 * Builds CreatePart request XML for BelviLix parts, sends it through MagiCom and returns the new
 * part's handle. Each builder writes into a StringBuilder through an XmlWriter and closes the
 * writer before passing the text to MagiCom.CreatePart, whose exceptions reach the caller
 * unchanged. SetGeometryForCustomObject takes a part handle, such as one CreateCustomObject
 * returns. It then either uploads a QModel stream through a binary variable or names a block as
 * the part's geometry source.
 */
using System;
using System.Text;
using TorviLixNet;
using System.Windows.Media.Media3D;
using System.IO;
using System.Xml;
using Welvidor;
using System.Globalization;

namespace Welvidor.PluginService
{
    public static class MagiComPartsUtils
    {
        #region CreatePart
        /// <summary>
        /// Creates air terminal device
        /// </summary>
        /// <param name="QPDClassName">hZoneValveType, dSupplyType, dExtractType, dOutdoorType, dExhaustType, hStopValveType, dSilencerType</param>
        /// <param name="UserCode"></param>
        /// <param name="ProductFamilyKey"></param>
        /// <param name="ProductKey"></param>
        /// <param name="PartTypeDefine">EWAPART_ZONEVALVE, EWAPART_SUPPLY, EWAPART_EXTRACT, EWAPART_OUTDOOR, EWAPART_EXHAUST, EWAPART_STOPVALVE, EWAPART_SILENCER</param>
        /// <param name="SystemID"></param>
        /// <param name="Pos"></param>
        /// <param name="Dir"></param>
        /// <param name="Nor"></param>
        /// <param name="AirFlow_l_s"></param>
        /// <param name="GrilleAngle_deg">0: for zones</param>
        /// <param name="CollarLength_mm">0: for zones</param>
        /// <returns></returns>
        public static string CreateAirTerminalDevice(
            string QPDClassName, string UserCode, string ProductFamilyKey, string ProductKey, string PartTypeDefine, string SystemID,
            Point3D Pos, Vector3D Dir, Vector3D Nor, double AirFlow_l_s, int GrilleAngle_deg, int CollarLength_mm)
        {
            StringBuilder strBuilder = new StringBuilder("");
            // The writer buffers its output, so Flush and Close below must run before the builder
            // is read or the text may be incomplete.
            XmlWriter writer = System.Xml.XmlWriter.Create(strBuilder);
            writer.WriteStartElement("CreatePart");

            // QPDClass, Usercode and the product keys sit directly under CreatePart, beside Part
            // and not inside it.
            writer.WriteStartElement("QPDClass"); writer.WriteElementString("Name", QPDClassName); writer.WriteEndElement();
            writer.WriteElementString("Usercode", UserCode);
            writer.WriteElementString("Productfamilykey", ProductFamilyKey);
            writer.WriteElementString("Productkey", ProductKey);
            writer.WriteStartElement("Part");
            writer.WriteStartElement("Type"); writer.WriteElementString("Define", PartTypeDefine); writer.WriteEndElement();
            writer.WriteStartElement("System"); writer.WriteElementString("ID", SystemID); writer.WriteEndElement();
            // Position, direction and normal go through POrVTostring, so decimals use a period
            // whatever the current culture is.
            writer.WriteStartElement("Position"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Point3D>(Pos)); writer.WriteEndElement();
            writer.WriteStartElement("Direction"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Vector3D>(Dir)); writer.WriteEndElement();
            writer.WriteStartElement("Normal"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Vector3D>(Nor)); writer.WriteEndElement();
            // Air flow is written under qv_set/ls, also in invariant culture.
            writer.WriteStartElement("qv_set"); writer.WriteElementString("ls", AirFlow_l_s.ToString(CultureInfo.InvariantCulture)); writer.WriteEndElement();
            // An angle or collar length of zero or less leaves the element out entirely, which is
            // what passing 0 for zones relies on.
            if (GrilleAngle_deg > 0) writer.WriteElementString("GrilleAngle", GrilleAngle_deg.ToString());
            if (CollarLength_mm > 0) writer.WriteElementString("CollarLength", CollarLength_mm.ToString());
            writer.WriteEndElement(); //Part
            writer.WriteEndElement(); //CreatePart

            writer.Flush();
            writer.Close();

            // A nonzero COM status throws here; otherwise the handle string from CreatePart is
            // returned.
            return MagiCom.GetInstance().CreatePart(strBuilder.ToString());
        }

        ///	<param name="LayerName">AutoCAD layer name</param>
        public static String CreateCustomObject(
          string SystemID, Point3D Pos, Vector3D Dir, Vector3D Nor,
          String CustomPartType, String ProductCode, String LayerName)
        {
            StringBuilder strBuilder = new StringBuilder("");
            XmlWriter writer = System.Xml.XmlWriter.Create(strBuilder);
            writer.WriteStartElement("CreatePart");

            writer.WriteStartElement("Part");
            // The type define is fixed for custom objects, whereas CreateAirTerminalDevice takes
            // it from the caller.
            writer.WriteStartElement("Type"); writer.WriteElementString("Define", "EWAPART_CUSTOM"); writer.WriteEndElement();
            writer.WriteStartElement("System"); writer.WriteElementString("ID", SystemID); writer.WriteEndElement();
            writer.WriteStartElement("Position"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Point3D>(Pos)); writer.WriteEndElement();
            writer.WriteStartElement("Direction"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Vector3D>(Dir)); writer.WriteEndElement();
            writer.WriteStartElement("Normal"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Vector3D>(Nor)); writer.WriteEndElement();
            // A null or empty CustomPartType falls back to "Special".
            writer.WriteElementString("CustomPartType", (string.IsNullOrEmpty(CustomPartType)) ? "Special" : CustomPartType);
            // ifcClassType takes ProductCode, or "Special" when it is empty, and Productcode is
            // written only when given. For example, a null ProductCode gives ifcClassType Special
            // and no Productcode element.
            writer.WriteElementString("ifcClassType", (string.IsNullOrEmpty(ProductCode)) ? "Special" : ProductCode);
            if (!string.IsNullOrEmpty(ProductCode)) writer.WriteElementString("Productcode", ProductCode);
            writer.WriteStartElement("Geometry");
            writer.WriteStartElement("Layer"); writer.WriteElementString("Name", LayerName); writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();//Part

            writer.WriteEndElement();//CreatePart

            writer.Flush();
            writer.Close();

            return MagiCom.GetInstance().CreatePart(strBuilder.ToString());
        }

        public static void SetGeometryForCustomObject(string PartHandle, Stream QModelStream, string QModelParams, string BlockName=null)
        {
            // A null or zero-length stream skips the QModel path and falls through to the block
            // name. With neither a stream nor a block name, nothing is set.
            if (QModelStream != null && QModelStream.Length != 0)
            {
                //for .Net it's no difference what the index of binary variable is, however make sense to select non-zero as we a going to use qbase for creation of symbol
                const int BINDATA_QM_INDEX = 1;
                // Order matters here. The stream is loaded into bin variable 1, the part's QModel
                // binvar attribute is pointed at 1, and only then is the variable freed.
                MagiComAttributeUtils.BinVariableSetData(BINDATA_QM_INDEX, QModelStream);

                MagiComAttributeUtils.SetPartAtt<int>(PartHandle, "/Part/Geometry/Source[0]/QModel/binvar", BINDATA_QM_INDEX);
                MagiComAttributeUtils.BinVariableFree(BINDATA_QM_INDEX);
                // QModelParams is checked only after the geometry is attached and the variable
                // freed. The ArgumentException therefore leaves the binvar attribute already set
                // on the part.
                if (!string.IsNullOrEmpty(QModelParams))
                {
                    MagiComAttributeUtils.SetPartAtt<string>(PartHandle, "/Part/Geometry/Source[0]/QModel/Params", QModelParams);
                }
                else throw new ArgumentException("Parameter \"QModelParams\" is null or empty");
            }
            else if (!string.IsNullOrEmpty(BlockName))
            {
                // Sets the block name on the first geometry source, used only when no QModel data
                // is given.
                MagiComAttributeUtils.SetPartAtt<string>(PartHandle, "/Part/Geometry/Source[0]/Block/Name", BlockName);
            }
        }
        #endregion
    }
}
