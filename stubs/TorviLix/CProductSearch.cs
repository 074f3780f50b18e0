/* Stand-in for the native product-data server, TorviLix CProductSearch and its items (not rebuilt: a small replacement).
 * A search walks the tree QpdSrv serves: discipline nodes, sub nodes, the sizes of a family, the
 * geometry and properties of a size (a family gives those of its first size), and writes a family
 * with its sizes to a .qpd file. The data source, description language and part class the caller
 * asks for are not kept: the sample content has one source, English descriptions, and is searched
 * over the whole class tree.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Qdraw;

namespace TorviLix
{
    public class CProductSearchItem
    {
        public string id;
        public string code;
        public string desc;
        internal string type;
        internal partClassId pc;

        public bool isDiscipline() { return type == "discipline"; }
        public bool isProductGroup() { return type == "group"; }
        public bool isProductClass() { return type == "class"; }
        public bool isDatabase() { return type == "database"; }
        public bool isProductFamily() { return type == "family"; }
        public bool isProductSubFamily() { return type == "subfamily"; }
        public bool isProductSize() { return type == "size"; }
        public partClassId pcId() { return pc; }
    }

    public class CPropertyItem
    {
        public string desc;
        public string txtValue;
    }

    public class CProductSearch
    {
        private short qmodelMaxVersionId = short.MaxValue;

        public void setQmodelMaxVersionId(short versionId) { qmodelMaxVersionId = versionId; }
        public void setDataSource(dataSourceIds source) { }
        public void setDescriptionLng(string language) { }
        public void setPc(partClassId partClass) { }

        public bool getDisciplineNodes(ref CProductSearchItem[] nodes)
        {
            nodes = QpdSrv.Root.Children.Select(Item).ToArray();
            return true;
        }

        public bool getSubNodesOf(ref CProductSearchItem node, ref CProductSearchItem[] subNodes)
        {
            QpdNode found = QpdSrv.Find(node.id);
            if (found == null)
                return false;
            node = Item(found);
            subNodes = found.Children.Select(Item).ToArray();
            return true;
        }

        public bool getSizeNodesOf(ref CProductSearchItem familyNode, ref CProductSearchItem[] sizeNodes)
        {
            QpdNode family = QpdSrv.Find(familyNode.id);
            if (family == null || (family.Type != "family" && family.Type != "subfamily"))
                return false;
            familyNode = Item(family);
            sizeNodes = Descendants(family).Where(n => n.Type == "size").Select(Item).ToArray();
            return true;
        }

        public bool getProductGeometry(ref CProductSearchItem item, ref C3dGeometry geometry)
        {
            XElement size = SizeOf(item);
            if (size == null)
                return false;
            geometry.load(item.id, (string)size.Attribute("q") ?? "", qmodelMaxVersionId);
            return true;
        }

        public bool getProductPropertiesInfo(ref CProductSearchItem item, ref CPropertyItem[] properties)
        {
            XElement size = SizeOf(item);
            if (size == null)
                return false;
            properties = size.Elements("p").Select(p => new CPropertyItem { desc = (string)p.Attribute("d"), txtValue = (string)p.Attribute("v") ?? "" }).ToArray();
            return true;
        }

        /// <summary>
        /// Writes the family node with its subfamilies, sizes and properties, tagged with its
        /// database and part class, as an XML .qpd file.
        /// </summary>
        public bool createFamilyStreamFile(ref CProductSearchItem familyNode, string filePath)
        {
            QpdNode family = QpdSrv.Find(familyNode.id);
            if (family == null || (family.Type != "family" && family.Type != "subfamily"))
                return false;
            new XElement("qpd", new XAttribute("db", family.Database), new XAttribute("pc", family.Pc), new XAttribute("id", family.Id), family.Element)
                .Save(filePath.Replace('\\', Path.DirectorySeparatorChar));
            return true;
        }

        private static XElement SizeOf(CProductSearchItem item)
        {
            QpdNode node = QpdSrv.Find(item.id);
            QpdNode size = node == null || node.Type == "size" ? node : Descendants(node).FirstOrDefault(n => n.Type == "size");
            return size == null ? null : size.Element;
        }

        private static IEnumerable<QpdNode> Descendants(QpdNode node)
        {
            return node.Children.SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        private static CProductSearchItem Item(QpdNode node)
        {
            return new CProductSearchItem { id = node.Id, code = node.Code ?? "", desc = node.Desc ?? "", type = node.Type, pc = node.Pc };
        }
    }
}
