/* Stand-in for the native product-data server, TorviLix QpdSrv (not rebuilt: a small replacement).
 * The server is initialised on a database folder. Its content is every "ProductData\*.xml" file in that
 * folder: each file is one content package, a node tree of disciplines, groups, classes, manufacturer
 * databases, families, subfamilies and sizes (see Data\Brarania.xml). Only the packages listed in the
 * content index are served; the index and the checked flag (the newest content date) are kept as files
 * in the user folder. Packages are merged into one tree: nodes of the same type and description under
 * the same parent become one node, and each node's id is its parent's id, ";" and its code or description.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorviLix
{
    internal class QpdNode
    {
        public string Id, Code, Desc, Type, Database;
        public partClassId Pc;
        public XElement Element;
        public List<QpdNode> Children = new List<QpdNode>();
    }

    public static class QpdSrv
    {
        private static readonly object sync = new object();
        private static string contentFolder;
        private static string userFolder;
        private static Dictionary<string, string> index;
        private static QpdNode root;
        private static Dictionary<string, QpdNode> nodes;

        public static bool isInitialized()
        {
            return contentFolder != null;
        }

        public static bool init(string contentPath, string userPath, string language)
        {
            lock (sync)
            {
                string folder = Normalize(contentPath);
                if (!Directory.Exists(folder))
                    return false;

                userFolder = Normalize(userPath);
                index = File.Exists(IndexFile) ? File.ReadAllLines(IndexFile).Select(l => l.Split('\t')).Where(f => f.Length == 2).ToDictionary(f => f[0], f => f[1]) : new Dictionary<string, string>();
                contentFolder = folder;
                root = null;
                return true;
            }
        }

        public static bool isContentIndexUpdateChecked()
        {
            return File.Exists(FlagFile) && File.ReadAllText(FlagFile) == ContentDate();
        }

        /// <summary>
        /// Lists the packages that are new or changed since they were indexed, and the indexed
        /// packages whose file is gone.
        /// </summary>
        public static bool checkContentIndexUpdate(ref string[] updatedIds, ref string[] deletedIds)
        {
            lock (sync)
            {
                Dictionary<string, string> files = ContentFiles().ToDictionary(f => Path.GetFileNameWithoutExtension(f), f => Stamp(f));
                updatedIds = files.Where(f => !index.ContainsKey(f.Key) || index[f.Key] != f.Value).Select(f => f.Key).ToArray();
                deletedIds = index.Keys.Where(k => !files.ContainsKey(k)).ToArray();
                return true;
            }
        }

        public static void deleteContentIndexOf(string id)
        {
            lock (sync)
            {
                index.Remove(id);
                SaveIndex();
            }
        }

        public static void updateContentIndexOf(string id)
        {
            lock (sync)
            {
                index[id] = Stamp(ContentFile(id));
                SaveIndex();
            }
        }

        public static void setContentIndexUpdateCheckedFlag()
        {
            File.WriteAllText(FlagFile, ContentDate());
        }

        internal static QpdNode Root
        {
            get
            {
                lock (sync)
                {
                    Load();
                    return root ?? new QpdNode();
                }
            }
        }

        internal static QpdNode Find(string id)
        {
            lock (sync)
            {
                Load();
                QpdNode node;
                return id != null && nodes != null && nodes.TryGetValue(id, out node) ? node : null;
            }
        }

        /// <summary>
        /// Builds the tree from the indexed packages once after init or an index change.
        /// </summary>
        private static void Load()
        {
            if (root != null || contentFolder == null)
                return;
            root = new QpdNode { Type = "root" };
            nodes = new Dictionary<string, QpdNode>();
            foreach (string id in index.Keys.OrderBy(k => k, StringComparer.Ordinal))
            {
                if (File.Exists(ContentFile(id)))
                    Merge(root, XDocument.Load(ContentFile(id)).Root, null, partClassId.pcUnknown);
            }
        }

        private static void Merge(QpdNode parent, XElement element, string database, partClassId pc)
        {
            foreach (XElement child in element.Elements().Where(e => e.Name != "p"))
            {
                string type = child.Name.LocalName;
                string code = (string)child.Attribute("c");
                string desc = (string)child.Attribute("d");
                string db = type == "database" ? desc : database;
                partClassId childPc = child.Attribute("pc") != null ? (partClassId)Enum.Parse(typeof(partClassId), (string)child.Attribute("pc")) : pc;
                bool merges = type != "family" && type != "subfamily" && type != "size";
                QpdNode node = merges ? parent.Children.FirstOrDefault(n => n.Type == type && n.Desc == desc) : null;
                if (node == null)
                {
                    node = new QpdNode { Id = (parent.Id == null ? "" : parent.Id + ";") + (code ?? desc), Code = code, Desc = desc, Type = type, Database = db, Pc = childPc, Element = child };
                    parent.Children.Add(node);
                    nodes[node.Id] = node;
                }
                Merge(node, child, db, childPc);
            }
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
        }

        private static IEnumerable<string> ContentFiles()
        {
            string folder = Path.Combine(contentFolder, "ProductData");
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml") : new string[0];
        }

        private static string ContentFile(string id)
        {
            return Path.Combine(contentFolder, "ProductData", id + ".xml");
        }

        private static string Stamp(string file)
        {
            return File.GetLastWriteTimeUtc(file).Ticks.ToString(CultureInfo.InvariantCulture);
        }

        private static string ContentDate()
        {
            return ContentFiles().Select(Stamp).DefaultIfEmpty("").Max();
        }

        private static void SaveIndex()
        {
            File.WriteAllLines(IndexFile, index.Select(e => e.Key + "\t" + e.Value));
            root = null;
        }

        private static string IndexFile
        {
            get { return Path.Combine(userFolder, "ProductData.index"); }
        }

        private static string FlagFile
        {
            get { return Path.Combine(userFolder, "ProductData.checked"); }
        }
    }
}
