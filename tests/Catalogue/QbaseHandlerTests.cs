/*
 * Record database work: QbaseHandler copying an extract device's technical data between
 * records and adding an exhaust-spigot variant to a temporary database, over a product database
 * written here with the record-database stand-in.
 */
using System;
using System.IO;
using Magiqpd;
using Qbase;
using Welvidor.PluginService.QpdServer;
using Xunit;

namespace Brarania.Tests.Catalogue
{
    /// <summary>
    /// Each instance works in its own GUID-named folder under the temp path, so no two tests share
    /// a database. Dispose deletes the folder with everything in it.
    /// </summary>
    public class QbaseHandlerTests : IDisposable
    {
        /// <summary>
        /// Record keys passed to createRec and fetchEqualRec. Family and size records are stored
        /// under Family, and the model attachment under QModel.
        /// </summary>
        private const uint Family = 4474177u, QModel = 4476241u;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BraraniaQbaseTests", Guid.NewGuid().ToString("N"));
        private readonly string products;
        private readonly QbaseHandler handler;

        /// <summary>
        /// Writes four records into products.qbs. Family ES lists size ES-125 and model es.qmd.
        /// ES-125 holds model parameters and dimension data. ES-DATA holds one pressure-drop curve
        /// and two measured points. es.qmd holds a three-byte attachment.
        /// </summary>
        public QbaseHandlerTests()
        {
            Directory.CreateDirectory(folder);
            products = Path.Combine(folder, "products.qbs");
            CQbaseFile db = new CQbaseFile();
            // Opened with true here, where the file does not exist yet; Read opens existing files
            // with false.
            db.openDatabase("", products, true);
            Save(db, Family, "ES", () => { db.setStrArray(aid.SIZELIST_, new[] { "ES-125" }); db.setStr(aid.QMODELID_2013, "es.qmd"); });
            Save(db, Family, "ES-125", () => { db.setStr(aid.QMODELPARAMS, "D=125;"); db.setStruct(aid.AIRDEVICEDIMDATA, new CAirDeviceDimData()); });
            Save(db, Family, "ES-DATA", () =>
            {
                db.setStructArray(aid.ADPCURVES, new object[] { new CaDpCurves() });
                db.setStructArray(aid.QVDPLWPOINTS, new object[] { new CQvDpLwPoints(), new CQvDpLwPoints() });
            });
            Save(db, QModel, "es.qmd", () => db.setAttachment(new MemoryStream(new byte[] { 1, 2, 3 })));
            db.closeDatabase();
            // The handler receives the products.qbs written above and a products.ddq path beside
            // it, which this class never creates.
            handler = new QbaseHandler(Path.Combine(folder, "products.ddq"), products);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// createRec opens a new record under the key and id, set writes attributes through the
        /// same db it closes over, and saveRec stores the record. The order must stay create, set,
        /// save.
        /// </summary>
        private static void Save(CQbaseFile db, uint key, string id, Action set)
        {
            db.createRec(key, id);
            set();
            db.saveRec();
        }

        /// <summary>
        /// Opens the file, fetches one record, hands the database to get, and closes it before
        /// returning the value. The id is the assertion message, so a missing record names itself.
        /// </summary>
        private static T Read<T>(string file, uint key, string id, Func<CQbaseFile, T> get)
        {
            CQbaseFile db = new CQbaseFile();
            Assert.True(db.openDatabase("", file, false));
            Assert.True(db.fetchEqualRec(key, id), id);
            T value = get(db);
            db.closeDatabase();
            return value;
        }

        // How many pressure-drop curves and measured points a record holds.
        private static int[] Curves(CQbaseFile db)
        {
            // The structures have no fields, so only these array lengths show whether data was
            // copied. ES-DATA gives {1, 2}.
            return new[] { ((object[])db.getStructArray(aid.ADPCURVES, typeof(CaDpCurves))).Length, ((object[])db.getStructArray(aid.QVDPLWPOINTS, typeof(CQvDpLwPoints))).Length };
        }

        [Fact]
        public void TechnicalDataIsCopiedToAnotherRecord()
        {
            // The source record comes first and the target second: ES-DATA's curves and points go
            // into ES-125.
            handler.CopyExtractDeviceTechnicalData("ES-DATA", "ES-125");

            // ES-125 now holds ES-DATA's one curve and two points. The next assertion checks that
            // ES-125's own QMODELPARAMS survived the copy.
            Assert.Equal(new[] { 1, 2 }, Read(products, Family, "ES-125", Curves));
            Assert.Equal("D=125;", Read(products, Family, "ES-125", db => { string s = ""; db.getStr(aid.QMODELPARAMS, ref s); return s; }));
        }

        [Fact]
        public void ExhaustSpigotVariantsAreAddedToATempDatabase()
        {
            string temp = Path.Combine(folder, "temp.qbs");

            // Two variants of the same size are added one after the other to a temp database that
            // does not exist beforehand.
            handler.AddExhaustSpigotToTempDB(temp, "ES-DATA", "ES", "ES-125", "ES-125+1-2");
            handler.AddExhaustSpigotToTempDB(temp, "ES-DATA", "ES", "ES-125", "ES-125+2-3");

            // Each variant gets ES-DATA's curves together with ES-125's dimension data and
            // parameters.
            Assert.Equal(new[] { 1, 2 }, Read(temp, Family, "ES-125+2-3", Curves));
            Assert.NotNull(Read(temp, Family, "ES-125+1-2", db => db.getStruct(aid.AIRDEVICEDIMDATA, typeof(CAirDeviceDimData))));
            Assert.Equal("D=125;", Read(temp, Family, "ES-125+1-2", db => { string s = ""; db.getStr(aid.QMODELPARAMS, ref s); return s; }));
            // The ES family record in the temp database lists both variants in the order they were
            // added, and does not list ES-125 itself.
            Assert.Equal(new[] { "ES-125+1-2", "ES-125+2-3" }, Read(temp, Family, "ES", db => { string[] s = null; db.getStrArray(aid.SIZELIST_, ref s); return s; }));
            // The family's model record is carried into the temp database with its attachment
            // bytes unchanged.
            Assert.Equal(new byte[] { 1, 2, 3 }, Read(temp, QModel, "es.qmd", db => { MemoryStream s = null; db.getAttachment(ref s); return s.ToArray(); }));
        }

        [Fact]
        public void AVariantIsAddedToATempDatabaseOfAnotherFamily()
        {
            // The temp database already holds family XS with a variant of its own, before anything
            // is added for ES.
            string temp = Path.Combine(folder, "temp.qbs");
            CQbaseFile db = new CQbaseFile();
            db.openDatabase("", temp, true);
            Save(db, Family, "XS", () => db.setStrArray(aid.SIZELIST_, new[] { "XS-100+1-2" }));
            db.closeDatabase();

            handler.AddExhaustSpigotToTempDB(temp, "ES-DATA", "ES", "ES-125", "ES-125+1-2");

            // The new ES record lists only its own variant; nothing comes from XS's list.
            Assert.Equal(new[] { "ES-125+1-2" }, Read(temp, Family, "ES", d => { string[] s = null; d.getStrArray(aid.SIZELIST_, ref s); return s; }));
            Assert.Equal(new byte[] { 1, 2, 3 }, Read(temp, QModel, "es.qmd", d => { MemoryStream s = null; d.getAttachment(ref s); return s.ToArray(); }));
        }

        [Fact]
        public void AFailureInBuildingTheTempDatabaseIsReported()
        {
            // The "missing" subfolder is never created, so building the temp database there fails.
            // ThrowsAny accepts any IOException subtype, such as DirectoryNotFoundException.
            string temp = Path.Combine(folder, "missing", "temp.qbs");
            Assert.ThrowsAny<IOException>(() => handler.AddExhaustSpigotToTempDB(temp, "ES-DATA", "ES", "ES-125", "ES-125+1-2"));
        }
    }
}
