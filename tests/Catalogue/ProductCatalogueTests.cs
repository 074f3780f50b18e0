/*
 * Product catalogue: QpdProductManager and QdpServerProductExporter over the
 * product-data server stand-in and the sample data copied beside the test assembly, called as the
 * services call them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Welvidor.GlobalEntities;
using Welvidor.PluginService;
using Xunit;

namespace Brarania.Tests.Catalogue
{
    /// <summary>
    /// xUnit creates a new instance of this class for every test, so the cache reset and the new
    /// "Brarania" manager in the constructor run before each test.
    /// </summary>
    public class ProductCatalogueTests
    {
        /// <summary>
        /// Node ids join each level's code or description with ";". Parts stops at the
        /// manufacturer-database level and ends with ";", so appending a family code gives a family
        /// id, as Hoods does.
        /// </summary>
        private const string Parts = "Ventilation;Other ductwork part;Other part;Brarania;";
        private const string Hoods = Parts + "HOOD";
        /// <summary>
        /// Lamp is a size id with six levels: discipline, group, class, database, family and size.
        /// </summary>
        private const string Lamp = "Electrical;Luminaires;Luminaire;Brarania;Lamp Recessed;LR-600";
        private readonly QpdProductManager manager;
        /// <summary>
        /// temp is only a folder name. The picture and DXF calls receive it, and the export test
        /// puts it under the system temp path.
        /// </summary>
        private readonly string temp = "BraraniaCatalogueTests";

        public ProductCatalogueTests()
        {
            // The product tree is cached once per process for the manufacturer the first manager
            // names; every service names "Brarania", so each test starts from a tree built for it.
            typeof(QpdProductManager).GetField("cacheProducts", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            manager = new QpdProductManager("Brarania");
        }

        /// <summary>
        /// Returns the product codes of the families that pass both filters, in the order the
        /// manager returns them. A null filter is passed on unchanged.
        /// </summary>
        private string[] Codes(Predicate<ProductItem> category, Predicate<ProductItem> family)
        {
            return manager.GetProductFamilies(category, family).Select(f => f.ProductCode).ToArray();
        }

        // Hoods, lights and distribution boxes are found as their services find them (ServiceCatalogueTests).
        [Fact]
        public void AirTerminalFamiliesAreFoundByPartClassWithoutOtherManufacturersContent()
        {
            // Assert.Equal compares order as well as members, so the air-terminal families must
            // come back in exactly this order.
            Assert.Equal(new[] { "RV", "RH", "FHC-5025-Circular", "FHV-5050-Rect", "Supply air unit" }, Codes(c => c.PartClassID == partClassId.PCC_AIRTERMINALS, null));
            Assert.Contains("Cyklotec", Codes(c => c.PartClassID == partClassId.PCC_EXHAUSTAIRTERMINALS, null));
        }

        [Fact]
        public void ANodeThatIsNoFamilyHasNoSizes()
        {
            // Hoods + ";AK" names a node one level below the HOOD family. Asking it for sizes
            // gives an empty list, not an exception.
            Assert.Empty(manager.GetProductSizes(Hoods + ";AK"));
        }

        [Fact]
        public void QmodelParametersAndAttributesOfASizeAreRead()
        {
            // The expected parameter string ends each name=value pair with ";", including the last
            // one.
            Assert.Equal("B=1000;H=400;NF=3;", manager.GetQpdParams("Ventilation;Air terminals;Extract air devices;Brarania;Cyklotec;Cyklotec 1000"));
            Assert.Equal("LED 30 W", manager.GetQattribute(Lamp, "LR-600", "Light source"));
            // The two failures are told apart only by their messages: a description the size lacks
            // ("Voltage") and a property whose type cannot be determined ("Note"). Replace swaps
            // the family and size parts of Lamp to reach the flush-ceiling luminaire LF-300.
            Assert.Equal("Cannot find property with that desc.", Assert.Throws<Exception>(() => manager.GetQattribute(Lamp, "LR-600", "Voltage")).Message);
            Assert.Equal("Cannot determine property type.", Assert.Throws<Exception>(() => manager.GetQattribute(Lamp.Replace("Recessed;LR-600", "Flush ceiling;LF-300"), "LF-300", "Note")).Message);
        }

        [Fact]
        public async Task PictureDxfAndQmodelAreProducedWithTheParameters()
        {
            // The PNG is checked by its header. Byte 0 is the signature's 0x89, and bytes 16-23
            // hold IHDR's big-endian width and height. Only the low two bytes of each are read,
            // e.g. 0x03,0x20 gives 800 and 0x02,0x58 gives 600.
            using (MemoryStream png = manager.GetPictureAsMemoryStream(Hoods + ";AK", temp, "L=2000;", true))
            {
                byte[] header = png.ToArray();
                Assert.Equal(0x89, header[0]);
                Assert.Equal(800, (header[18] << 8) | header[19]);
                Assert.Equal(600, (header[22] << 8) | header[23]);
            }
            // Returned paths may contain backslashes, so Local converts them before File.Exists is
            // called.
            Assert.True(File.Exists(Local(await manager.GetPictureAsFileAsync(Hoods, temp, "", false))));
            Assert.True(File.Exists(Local(manager.GetDxfFile(Parts + "BOX;BOX", temp, "H=1;"))));
            // Only L and HD1 are passed in. The model is expected to hold them among W, H, MAT and
            // HT, in this exact order.
            using (StreamReader qmodel = new StreamReader(manager.GetQmodelAsStream(Hoods + ";AK", "L=2000;HD1=100;")))
                Assert.Contains("L=2000;W=1000;H=450;MAT=1;HT=0;HD1=100;", qmodel.ReadToEnd());
            // A family code that is not in the tree (NONE) makes the synchronous picture call
            // throw a plain Exception.
            Assert.Throws<Exception>(() => manager.GetPictureAsFile(Hoods + ";NONE", temp, "", false));
        }

        [Fact]
        public void FamilyIsExportedToAQpdFile()
        {
            // The trailing separator matters because the deletion check below builds the file path
            // by plain concatenation, folder + "hood.qpd".
            string folder = Path.Combine(Path.GetTempPath(), temp) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            QdpServerProductExporter exporter = new QdpServerProductExporter(InstallationInfo.GetInstance().GetDatabaseFilePath() + "\\");
            Assert.True(exporter.ExportProductFamily(new ProductFamily { ID = Hoods }, folder, "hood"));
            XElement qpd = XElement.Load(new MemoryStream(exporter.GetExportData(folder, "hood")));
            // The export is XML, and seven size elements are expected anywhere beneath its root.
            // That matches the seven hood sizes that ServiceCatalogueTests lists.
            Assert.Equal(7, qpd.Descendants("size").Count());
            exporter.DeleteExport(folder, "hood");
            Assert.False(File.Exists(folder + "hood.qpd"));
        }

        /// <summary>
        /// Only backslashes are converted. On Windows they are already the separator, so the path
        /// comes back unchanged there.
        /// </summary>
        private static string Local(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
