/*
 * Update locations and the plug-in and localization checks of the plug-in manager library, on lists
 * served from a temp folder and installs registered under the local machine's Uninstall keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.PluginManager.PluginManagerLib;
using BelviLix.PluginManager.PluginManagerLib.Properties;
using Xunit;
using static Brarania.Tests.PluginManager.Xml;

namespace Brarania.Tests.PluginManager
{
    /// <summary>
    /// Drives LocationReader and InstallPackCompare through their real input paths. Lists are
    /// written to a TempDir and reached by file URLs, the location list URL goes into the plug-in
    /// manager registry key, and Check registers two installed products as Uninstall subkeys. Check
    /// builds an InstallPackCompare, runs one check method on it and returns it, so each test reads
    /// the Available, Updated and Installed lists afterwards. The cases pin down list order,
    /// version ranges, discipline and CPU filtering, replacement of installed packs, and the
    /// message of each ApplicationException.
    /// </summary>
    [Collection("Plugin registry")]
    public class PluginCheckTests
    {
        /// <summary>
        /// Check registers A under the native Uninstall key and B under Wow6432Node. The pack lists
        /// also refer to them in lower case and without braces, and those forms are still expected
        /// to match.
        /// </summary>
        const string InstalledA = "{0A0A0A0A-0000-4000-8000-00000000000A}";
        const string InstalledB = "{0B0B0B0B-0000-4000-8000-00000000000B}";

        [Fact]
        public void ReadLocationsTakesTheListsOfItsProgramFromTheRegisteredUrl()
        {
            using (var dir = new TempDir())
            {
                // Main offers mcaca a plugins list and a databases list. RevitOnly lists only
                // mcrev, so for mcaca it should still exist but hold no lists.
                string list = E("Locations",
                    E("Location", E("Name", "Main"),
                        E("Program", E("ProgramName", "mcrev"), E("List", E("ListName", "plugins"), E("URL", "revit"))),
                        E("Program", E("ProgramName", "mcaca"),
                            E("List", E("ListName", "plugins"), E("URL", "file:///lists/plug%20ins.xml")),
                            E("List", E("ListName", "databases"), E("URL", "db")))),
                    E("Location", E("Name", "RevitOnly"),
                        E("Program", E("ProgramName", "mcrev"), E("List", E("ListName", "plugins"), E("URL", "revit")))));
                // dir.Url writes the file and returns its file URL, which becomes the
                // LocationListURL value that the reader reads.
                using (new RegScope(PluginManagerKey).Set("LocationListURL", dir.Url("locations.xml", list)))
                {
                    var reader = new LocationReader { Program = "mcaca" };
                    reader.ReadLocations();

                    // Both location names come back in document order, including the one that has
                    // nothing for the selected program.
                    Assert.Equal(new[] { "Main", "RevitOnly" }, reader.GetLocations());
                    // The stored URL is unescaped, with %20 becoming a space.
                    Assert.Equal("file:///lists/plug ins.xml", reader.GetLocation("Main").ListURLs["plugins"]);
                    Assert.Equal("db", reader.GetLocation("Main").ListURLs["databases"]);
                    Assert.Empty(reader.GetLocation("RevitOnly").ListURLs);
                    // An unknown name yields null rather than an exception.
                    Assert.Null(reader.GetLocation("Elsewhere"));
                }
            }
        }

        [Fact]
        public void ReadLocationsReportsMissingProgramUnreachableAndMalformedLists()
        {
            // A reader whose Program was never set throws with the ProgramNameNotInitialized text.
            Assert.Equal(Resources.ProgramNameNotInitialized,
                Assert.Throws<ApplicationException>(() => new LocationReader().ReadLocations()).Message);
            using (var dir = new TempDir())
            {
                // The URL points at a file that is never written, which must surface as
                // CouldNotConnectToServer.
                using (new RegScope(PluginManagerKey).Set("LocationListURL", new Uri(dir.Path + "/none.xml").AbsoluteUri))
                {
                    Assert.Equal(Resources.CouldNotConnectToServer,
                        Assert.Throws<ApplicationException>(() => new LocationReader { Program = "mcaca" }.ReadLocations()).Message);
                }
                // The unclosed elements make the document unreadable, which gives
                // CanNotGetRequiredDataFromServer.
                using (new RegScope(PluginManagerKey).Set("LocationListURL", dir.Url("bad.xml", "<Locations><Location><Name>x</Name>")))
                {
                    Assert.Equal(Resources.CanNotGetRequiredDataFromServer,
                        Assert.Throws<ApplicationException>(() => new LocationReader { Program = "mcaca" }.ReadLocations()).Message);
                }
            }
        }

        [Fact]
        public void CheckPluginsSortsPacksIntoAvailableUpdatedAndInstalled()
        {
            // The selected version is 2020.5 and the mcaca range here is 2020.5 to 2020.5. The
            // pack is still offered, so both bounds are inclusive, and the extra mcrev entry does
            // not exclude it.
            string programs = E("Programs", Program("mcaca", "2020.5", "2020.5"), Program("mcrev", "2030.1"));
            // Per the assertions below, New, ReplacesNothingInstalled and InRange are offered.
            // Update replaces A and so counts as an update. Present carries B's id and counts as
            // installed despite an empty CPU value. X86 (32-bit), TooNew (from 2021.1), TooOld (up
            // to 2020.4), Electrical (another discipline), NoDisciplines and NoId (id "null") land
            // in none of the three lists.
            string list = Packs(
                Pack("{11111111-0000-4000-8000-000000000001}", "New", "All", Strings("Disciplines", "Ventilation")),
                Pack("11111111-0000-4000-8000-000000000002", "Update", "64-bit", Strings("Disciplines", "Ventilation"),
                    Strings("Replaces", "{99999999-0000-4000-8000-000000000009}", InstalledA.Trim('{', '}').ToLower())),
                Pack(InstalledB.ToLower(), "Present", "", Strings("Disciplines", "Ventilation")),
                Pack("{11111111-0000-4000-8000-000000000004}", "ReplacesNothingInstalled", "All", Strings("Disciplines", "Ventilation"),
                    Strings("Replaces", "{99999999-0000-4000-8000-000000000009}")),
                Pack("{11111111-0000-4000-8000-000000000005}", "InRange", "All", Strings("Disciplines", "Ventilation", "Electrical"), programs),
                Pack("{11111111-0000-4000-8000-000000000006}", "X86", "32-bit", Strings("Disciplines", "Ventilation")),
                Pack("{11111111-0000-4000-8000-000000000007}", "TooNew", "All", Strings("Disciplines", "Ventilation"),
                    E("Programs", Program("mcaca", "2021.1"))),
                Pack("{11111111-0000-4000-8000-000000000008}", "TooOld", "All", Strings("Disciplines", "Ventilation"),
                    E("Programs", Program("mcaca", "2019.1", "2020.4"))),
                Pack("{11111111-0000-4000-8000-000000000009}", "Electrical", "All", Strings("Disciplines", "Electrical")),
                Pack("{11111111-0000-4000-8000-00000000000A}", "NoDisciplines", "All"),
                Pack("null", "NoId", "All", Strings("Disciplines", "Ventilation")));
            InstallPackCompare compare = Check("plugins", list, c => c.CheckPlugins());

            // Available packs keep the order they have in the list.
            Assert.Equal(new[] { "New", "ReplacesNothingInstalled", "InRange" }, compare.AvailablePlugins.Select(p => p.PluginName));
            Assert.Equal("Update", Assert.Single(compare.UpdatedPlugins).PluginName);
            // The previous install id is reported in the registry key's form, braced and upper
            // case, not in the lowered form the list uses.
            Assert.Equal(InstalledA, compare.UpdatedPlugins[0].PreviousInstallGuid);
            Assert.Equal("Present", Assert.Single(compare.InstalledPlugins).PluginName);

            // A pack without disciplines is offered only when the user has selected all of them.
            compare = Check("plugins", list, c => c.CheckPlugins(), Utility.AllDisciplines());
            Assert.Contains("NoDisciplines", compare.AvailablePlugins.Select(p => p.PluginName));
        }

        [Fact]
        public void CheckLocalizationsSkipsTheCpuRuleAndInstalledPacks()
        {
            // Finnish is 32-bit yet still offered, Swedish replaces A, and Old starts at 2021.1
            // and is left out. Present carries B's id, so it is neither offered nor counted as an
            // update.
            InstallPackCompare compare = Check("localizations", Packs(
                Pack("{22222222-0000-4000-8000-000000000001}", "Finnish", "32-bit", Strings("Disciplines", "Ventilation")),
                Pack("{22222222-0000-4000-8000-000000000002}", "Swedish", "All", Strings("Disciplines", "Ventilation"),
                    Strings("Replaces", InstalledA)),
                Pack("{22222222-0000-4000-8000-000000000003}", "Old", "All", Strings("Disciplines", "Ventilation"),
                    E("Programs", Program("mcaca", "2021.1"))),
                Pack(InstalledB, "Present", "All", Strings("Disciplines", "Ventilation"))), c => c.CheckLocalizations());

            Assert.Equal("Finnish", Assert.Single(compare.AvailablePlugins).PluginName);
            Assert.Equal("Swedish", Assert.Single(compare.UpdatedPlugins).PluginName);
        }

        [Theory]
        [InlineData("2020.5")]
        [InlineData("2020.0")]
        [InlineData("2020")]
        public void ChecksTakeYearVersionsAndAnyMatchingProgramEntry(string version)
        {
            // SinceYear gives a bare year as its minimum. TwoRanges has two mcaca entries, 2019.1
            // to 2020.9 and from 2021.1. Every version in the data, including a bare "2020", is at
            // least 2019 and 2019.1 and at most 2020.9, so both packs are offered.
            string list = Packs(
                Pack("{33333333-0000-4000-8000-000000000001}", "SinceYear", "All", Strings("Disciplines", "Ventilation"),
                    E("Programs", Program("mcaca", "2019"))),
                Pack("{33333333-0000-4000-8000-000000000002}", "TwoRanges", "All", Strings("Disciplines", "Ventilation"),
                    E("Programs", Program("mcaca", "2019.1", "2020.9"), Program("mcaca", "2021.1"))));
            string[] both = { "SinceYear", "TwoRanges" };
            Assert.Equal(both, Check("plugins", list, c => c.CheckPlugins(), null, version).AvailablePlugins.Select(p => p.PluginName));
            // The same list run through the localization check must give the same result.
            Assert.Equal(both, Check("localizations", list, c => c.CheckLocalizations(), null, version).AvailablePlugins.Select(p => p.PluginName));
        }

        [Fact]
        public void CheckPluginsReportsAMalformedList()
        {
            // A truncated pack list fails with the same message as a malformed location list.
            var ex = Assert.Throws<ApplicationException>(() => Check("plugins", "<InstallPackArray><products>", c => c.CheckPlugins()));
            Assert.Equal(Resources.CanNotGetRequiredDataFromServer, ex.Message);
        }

        static string Packs(params string[] packs)
        {
            return E("InstallPackArray", E("products", packs));
        }

        /// <summary>Runs a check for mcaca 2020.5 and the Ventilation discipline (unless given) with A and B installed.</summary>
        static InstallPackCompare Check(string listName, string list, Action<InstallPackCompare> check, IList<string> disciplines = null,
            string version = "2020.5")
        {
            // The folder and both registry keys exist only while check runs; the returned object
            // is read after they are gone.
            using (var dir = new TempDir())
            using (new RegScope(UninstallKey + "\\" + InstalledA))
            using (new RegScope(Wow64UninstallKey + "\\" + InstalledB))
            {
                // The Location is built directly rather than through LocationReader. Its only list
                // is keyed by listName, which is "plugins" or "localizations" depending on the
                // check.
                var compare = new InstallPackCompare
                {
                    SelectedProgram = "mcaca",
                    SelectedProgramVersion = version,
                    Disciplines = disciplines ?? new List<string> { "Ventilation" },
                    Location = new Location
                    {
                        Name = "Local",
                        ListURLs = new Dictionary<string, string> { { listName, dir.Url("list.xml", list) } }
                    }
                };
                check(compare);
                return compare;
            }
        }
    }
}
