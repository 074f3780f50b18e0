/*
 * Import settings kept in the registry: ImportInfo saves the heights, the user code and the
 * systems' titles, and restores them against the systems available then. The values the tests
 * write are put back as they were. The application's assembly is referenced under an alias, as its
 * Brarania.BelviLix namespace would hide the BelviLix namespace from code under Brarania.
 */
extern alias BraraniaApplication;

using System;
using System.Collections.Generic;
using System.Linq;
using BraraniaApplication::Brarania.Application.Model;
using Microsoft.Win32;
using Welvidor.PluginService;
using Xunit;

namespace Brarania.Tests.Logic
{
    /// <summary>
    /// The tests write real values under HKEY_CURRENT_USER. The constructor records what is there,
    /// and Dispose puts it back.
    /// </summary>
    public class ImportInfoTests : IDisposable
    {
        /// <summary>
        /// Root is the top key the tests may create. Key is where ImportInfo keeps the five values
        /// listed in Names.
        /// </summary>
        private const string Root = @"Software\Brarania";
        private const string Key = Root + @"\Brarania\General\Settings";
        /// <summary>
        /// Only these value names are saved and restored; any other value under Key is left alone.
        /// </summary>
        private static readonly string[] Names = { "InstHeight_mm", "LowestEdgeOfTheHood_mm", "UserCode", "SupplySystemTitle", "ExtractSystemTitle" };
        private readonly bool existed;
        private readonly object[] saved;

        /// <summary>
        /// existed looks at Root, not Key. saved holds null for each value that was absent,
        /// including every value when Key itself is missing.
        /// </summary>
        public ImportInfoTests()
        {
            using (RegistryKey root = Registry.CurrentUser.OpenSubKey(Root))
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key))
            {
                existed = root != null;
                saved = Names.Select(n => key == null ? null : key.GetValue(n)).ToArray();
            }
        }

        public void Dispose()
        {
            // If Root did not exist before the test, the whole tree the test created is removed.
            // false stops an exception if it is still absent.
            if (!existed)
            {
                Registry.CurrentUser.DeleteSubKeyTree(Root, false);
                return;
            }
            // CreateSubKey opens Key for writing, and creates it if it is gone.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
            {
                for (int i = 0; i < Names.Length; i++)
                {
                    // A value that was absent before is deleted. false ignores the case where the
                    // test never wrote it.
                    if (saved[i] == null)
                        key.DeleteValue(Names[i], false);
                    else
                        key.SetValue(Names[i], saved[i]);
                }
            }
        }

        /// <summary>
        /// Every test system has id "1" and the supply type, so only the name and user code tell
        /// systems apart.
        /// </summary>
        private static BelviLixSystem NewSystem(string name, string userCode)
        {
            return new BelviLixSystem("1", name, MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY, userCode);
        }

        [Fact]
        public void SettingsAreSavedAndRestoredWithTheSystemsMatchedByTitle()
        {
            // The fractional height 2550.5 checks that the value comes back from the registry
            // without rounding.
            new ImportInfo { InstallationHeight_mm = 2550.5, LowestEdge_mm = 2100, UserCode = "K1", supplySystem = NewSystem("Supply", "TL1"), extractSystem = NewSystem("Extract", "PL1") }.SaveToRegistry();

            BelviLixSystem supply = NewSystem("Supply", "TL1"), extract = NewSystem("Extract", "PL1");
            ImportInfo info = new ImportInfo();
            // Both supply candidates are named Supply and differ only in user code. Same expects
            // the TL1 instance from the list, so the saved title must single it out and the list's
            // own object must be returned.
            info.GetDefaultsFromRegistry(new List<BelviLixSystem> { NewSystem("Supply", "TL2"), supply }, new List<BelviLixSystem> { extract });

            Assert.Equal(2550.5, info.InstallationHeight_mm);
            Assert.Equal(2100, info.LowestEdge_mm);
            Assert.Equal("K1", info.UserCode);
            Assert.Same(supply, info.supplySystem);
            Assert.Same(extract, info.extractSystem);
        }

        [Fact]
        public void ANullUserCodeStillSavesTheSystems()
        {
            // UserCode is left null, and the system titles must still be saved.
            new ImportInfo { supplySystem = NewSystem("Supply N", "TL3"), extractSystem = NewSystem("Extract N", "PL3") }.SaveToRegistry();

            BelviLixSystem supply = NewSystem("Supply N", "TL3"), extract = NewSystem("Extract N", "PL3");
            ImportInfo info = new ImportInfo();
            info.GetDefaultsFromRegistry(new List<BelviLixSystem> { supply }, new List<BelviLixSystem> { extract });

            // The null user code comes back as an empty string, not null.
            Assert.Equal("", info.UserCode);
            Assert.Same(supply, info.supplySystem);
            Assert.Same(extract, info.extractSystem);
        }

        [Fact]
        public void AnUnknownTitleLeavesTheSystemAndUnparsableHeightsReadAsZero()
        {
            // Registry.SetValue with a full key name creates the key if needed and writes strings
            // directly, without going through ImportInfo.
            string keyName = @"HKEY_CURRENT_USER\" + Key;
            // "high" and "" are not numbers. Both heights are expected to read as 0, replacing the
            // 5 set on the object.
            Registry.SetValue(keyName, "InstHeight_mm", "high");
            Registry.SetValue(keyName, "LowestEdgeOfTheHood_mm", "");
            // No listed system has this title, so supplySystem keeps the kept instance, unlike the
            // heights. The extract list is empty.
            Registry.SetValue(keyName, "SupplySystemTitle", "Removed TL9");
            BelviLixSystem kept = NewSystem("Supply", "TL1");
            ImportInfo info = new ImportInfo { InstallationHeight_mm = 5, LowestEdge_mm = 5, supplySystem = kept };

            info.GetDefaultsFromRegistry(new List<BelviLixSystem> { NewSystem("Supply", "TL2") }, new List<BelviLixSystem>());

            Assert.Equal(0, info.InstallationHeight_mm);
            Assert.Equal(0, info.LowestEdge_mm);
            Assert.Same(kept, info.supplySystem);
        }
    }
}
