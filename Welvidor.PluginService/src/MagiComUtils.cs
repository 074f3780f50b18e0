/*
 * Builds MovePart and Erasepart request XML for a set of drawing handles and sends it through the
 * MagiCom singleton. It also reads a package's member handles back as an AutocadHandles set. The
 * handle list text comes from AutocadHandles.GetAcadHandlesString, so both requests use whatever
 * format that method produces.
 */
using System.Text;
using TorviLixNet;
using System.Windows.Media.Media3D;
using Welvidor;
using System.IO;
using System.Xml;

namespace Welvidor.PluginService
{
    public static class MagiComUtils
    {
        public static void MovePart(AutocadHandles partHandles,
            Point3D FromPos, Vector3D FromDir, Vector3D FromNor,
            Point3D ToPos, Vector3D ToDir, Vector3D ToNor)
        {
            StringBuilder strBuilder = new StringBuilder("");
            XmlWriter writer = System.Xml.XmlWriter.Create(strBuilder);
            writer.WriteStartElement("MovePart");
            writer.WriteElementString("PartList", partHandles.GetAcadHandlesString());
            // The move is given as two full placements, From first and then To. Each has a WCS
            // position, direction and normal formatted by POrVTostring.
            writer.WriteStartElement("FromPosition");
            writer.WriteStartElement("Position"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Point3D>(FromPos)); writer.WriteEndElement();
            writer.WriteStartElement("Direction"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Vector3D>(FromDir)); writer.WriteEndElement();
            writer.WriteStartElement("Normal"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Vector3D>(FromNor)); writer.WriteEndElement();
            writer.WriteEndElement();           // FromPosition
            writer.WriteStartElement("ToPosition");
            writer.WriteStartElement("Position"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Point3D>(ToPos)); writer.WriteEndElement();
            writer.WriteStartElement("Direction"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Vector3D>(ToDir)); writer.WriteEndElement();
            writer.WriteStartElement("Normal"); writer.WriteElementString("WCS", MagiComCommonUtils.POrVTostring<Vector3D>(ToNor)); writer.WriteEndElement();
            writer.WriteEndElement();           // ToPosition
            writer.WriteEndElement();           // MovePart

            // Flush and Close finish the document before the builder is read.
            writer.Flush();
            writer.Close();

            MagiCom.GetInstance().MovePart(strBuilder.ToString());
        }
        public static void ErasePart(AutocadHandles partHandles)
        {
            StringBuilder strBuilder = new StringBuilder("");
            XmlWriter writer = System.Xml.XmlWriter.Create(strBuilder);
            // The root element here is spelled Erasepart, unlike the MovePart root above.
            writer.WriteStartElement("Erasepart");
            writer.WriteElementString("PartList", partHandles.GetAcadHandlesString());
            writer.WriteEndElement();				// Erasepart

            writer.Flush();
            writer.Close();

            MagiCom.GetInstance().ErasePart(strBuilder.ToString());
        }

        public static AutocadHandles GetPackagePartList(string mainPartHandle)
        {
            // An empty string is passed as the third argument of the /Part/Package/PartList read,
            // and the result is wrapped in a new AutocadHandles.
            return new AutocadHandles(MagiComAttributeUtils.GetPartAttribute<string>(mainPartHandle, "/Part/Package/PartList", ""));
        }
    }
}
