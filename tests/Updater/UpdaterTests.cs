/*
 * Updater.Check of BelviLix.Plugins: its -1..-4 codes, and the updater program (stubs/PluginUpdater,
 * copied beside the tests) run on update lists in a temp folder, its exit code passed through once.
 */
using System;
using System.IO;
using BelviLix.Plugins;
using Brarania.Tests.PluginManager;
using Xunit;
using static Brarania.Tests.PluginManager.Xml;

namespace Brarania.Tests.Plugins
{
    /// <summary>
    /// The tests join the "Plugin registry" xUnit collection so they do not run in parallel with
    /// other tests in it, because they write shared registry keys.
    /// </summary>
    [Collection("Plugin registry")]
    public class UpdaterTests
    {
        // A test subkey of its own: the add-in's own plug-in key is never written.
        const string SubKey = "Brarania updater test";
        /// <summary>
        /// Written as CurrentGuid, used as an uninstall key name, and listed under Replaces in the
        /// update list below.
        /// </summary>
        const string Guid = "{3C3C3C3C-0000-4000-8000-00000000000C}";

        /// <summary>
        /// An empty guidKey writes no registry value, and the Updater's last argument is true only
        /// for the row whose key contains "Revit".
        /// </summary>
        [Theory]
        [InlineData("", "Plugin", "", -1)]
        [InlineData("mcaca", "", "", -2)]
        [InlineData("mcaca", "Plugin", "", -3)]
        [InlineData("mcaca", "Plugin", @"SOFTWARE\Brarania\", -4)]
        [InlineData("mcrev", "Plugin", @"Software\Welvidor Oy\Plugins\ForRevit\", -4)]
        public void CheckReportsMissingInputs(string platform, string name, string guidKey, int expected)
        {
            // When guidKey is empty the using statement gets null, which C# allows, so that case
            // runs with no CurrentGuid value set.
            using (guidKey == "" ? null : new RegScope(guidKey + SubKey).Set("CurrentGuid", Guid))
            {
                var updater = new Updater(Path.Combine(Path.GetTempPath(), "no-such-updater.exe"), platform, name, SubKey, guidKey.Contains("Revit"));
                Assert.Equal(expected, updater.Check());
            }
        }

        [Fact]
        public void CheckPassesTheUpdaterProgramsExitCodeOnce()
        {
            // A fresh name per run keeps the download from clashing with leftovers from earlier
            // runs in the shared temp folder.
            string packName = "brarania-updater-test-" + System.Guid.NewGuid().ToString("N") + ".msi";
            string downloaded = Path.Combine(Path.GetTempPath(), packName);
            using (var dir = new TempDir())
            using (new RegScope(UninstallKey + "\\" + Guid))
            using (new RegScope(Wow64UninstallKey))
            using (new RegScope(@"SOFTWARE\Brarania\" + SubKey).Set("CurrentGuid", Guid))
            {
                // The pack holds the four characters "pack", matching the FileSize of 4 given in
                // the list.
                string packUrl = new Uri(dir.File(packName, "pack")).AbsoluteUri;
                string plugins = dir.Url("plugins.xml", E("InstallPackArray", E("products",
                    Pack("{3D3D3D3D-0000-4000-8000-00000000000D}", "Brarania BelviLix plugin", "All",
                        E("FileName", packName), E("FileSize", "4"), E("URL", packUrl), Strings("Replaces", Guid)))));
                // The location list maps platform "mcaca" to the plugins list above.
                using (new RegScope(PluginManagerKey).Set("LocationListURL", dir.Url("locations.xml", Locations("mcaca", "plugins", plugins))))
                {
                    var updater = new Updater(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PluginUpdater.exe"),
                        "mcaca", "Brarania BelviLix plugin", SubKey);
                    try
                    {
                        // The first Check must pass on exit code 1 and leave the pack in the temp
                        // folder under packName.
                        Assert.Equal(1, updater.Check());
                        Assert.Equal("pack", File.ReadAllText(downloaded));
                        // A second Check on the same updater must give 0, so the exit code is
                        // reported only once.
                        Assert.Equal(0, updater.Check());
                    }
                    finally
                    {
                        // The download sits outside the TempDir, so it is removed here even when
                        // an assertion fails.
                        File.Delete(downloaded);
                    }
                }
            }
        }
    }
}
