/*
 * Part attributes read through MagiCom, over a small BelviLix object that
 * keeps the attributes as text, handed to MagiCom in place of the host's running object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Welvidor.PluginService;
using Xunit;

namespace Brarania.Tests.PluginService
{
    /// <summary>
    /// Tests MagiComAttributeUtils against a Host whose getPartAtt answers from a dictionary and
    /// whose other members throw NotSupportedException. The constructor builds a MagiCom, sets its
    /// private mc field to the host and puts it in the private static Instance field; Dispose
    /// clears Instance again. xUnit creates a new class instance for each test, so every test
    /// starts with an empty host and this wiring is set up and cleared around it.
    /// </summary>
    public class ServiceDataTests : IDisposable
    {
        private class Host : MagiComSrv.BelviLix
        {
            /// <summary>
            /// Entries are keyed by handle followed directly by attribute name: "1A" and
            /// "/part/height" give "1A/part/height".
            /// </summary>
            public readonly Dictionary<string, string> Atts = new Dictionary<string, string>();
            public string getLastError() { return ""; }
            public int getVersion() { return 1; }
            /// <summary>
            /// A missing key returns an empty string with status 0, which is the case the
            /// default-value test relies on.
            /// </summary>
            public int getPartAtt(string h, string n, out string v) { Atts.TryGetValue(h + n, out v); v = v ?? ""; return 0; }
            /// <summary>
            /// Any call other than an attribute read fails the test with this exception.
            /// </summary>
            public int setPartAtt(string h, string n, string v) { throw new NotSupportedException(); }
            public int getPartAttPoint(string h, string n, out double x, out double y, out double z) { throw new NotSupportedException(); }
            public int setPartAttPoint(string h, string n, double x, double y, double z) { throw new NotSupportedException(); }
            public int getPartAttDouble(string h, string n, out double v) { throw new NotSupportedException(); }
            public int setPartAttDouble(string h, string n, double v) { throw new NotSupportedException(); }
            public int createPart(string x, out string h) { throw new NotSupportedException(); }
            public int selectPart(string x, out string h) { throw new NotSupportedException(); }
            public int createConnectionStub(string x, out string p) { throw new NotSupportedException(); }
            public int erasePart(string x) { throw new NotSupportedException(); }
            public int movePart(string x) { throw new NotSupportedException(); }
            public int setBinVariableSize(int i, int s) { throw new NotSupportedException(); }
            public int setBinVariableData(int i, int o, string d) { throw new NotSupportedException(); }
            public int freeBinVariable(int i) { throw new NotSupportedException(); }
            public int manageProductData(string x) { throw new NotSupportedException(); }
            public int manageCalculationDatabase(string x, out string p) { throw new NotSupportedException(); }
            public int selectProduct(string x) { throw new NotSupportedException(); }
            public int calculate(string x) { throw new NotSupportedException(); }
        }

        private readonly Host host = new Host();
        private readonly FieldInfo instance = typeof(MagiCom).GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static);

        public ServiceDataTests()
        {
            // GetUninitializedObject skips MagiCom's constructors, so only mc gets set on the
            // object.
            object magiCom = FormatterServices.GetUninitializedObject(typeof(MagiCom));
            typeof(MagiCom).GetField("mc", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(magiCom, host);
            instance.SetValue(null, magiCom);
        }

        public void Dispose()
        {
            instance.SetValue(null, null);
        }

        [Fact]
        public void EmptyAttributesGiveTheDefaultAndNoPackage()
        {
            // There is no entry for handle "", so the answer is empty and the default -1 comes
            // back.
            Assert.Equal(-1, MagiComAttributeUtils.GetPartAttribute("", "Count(/Project/Heating/System)", -1));
            Assert.Empty(MagiComAttributeUtils.GetPackageList("1A"));
            // The package list is read from the /Part/Package/PartList attribute and split at
            // spaces.
            host.Atts["1A/Part/Package/PartList"] = "2B 3C";
            Assert.Equal(new[] { "2B", "3C" }, MagiComAttributeUtils.GetPackageList("1A"));
        }

        [Fact]
        public void NumbersAreReadWithADecimalPointInAnyCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // fi-FI writes decimals with a comma, so getting 2100.5 back shows the parsing does
            // not follow the thread's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fi-FI");
            try
            {
                host.Atts["1A/part/height"] = "2100.5";
                Assert.Equal(2100.5, MagiComAttributeUtils.GetPartAttribute<double>("1A", "/part/height"));
            }
            finally
            {
                // The culture is restored in finally so the change cannot leak into other tests on
                // this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
