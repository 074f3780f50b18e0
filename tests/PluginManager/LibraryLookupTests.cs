/*
 * BelviLix version lookups, the registry subkey walk, URL decoding and the file-lock check of the
 * plug-in manager library.
 */
using System.IO;
using System.Linq;
using BelviLix.PluginManager.PluginManagerLib;
using Microsoft.Win32;
using Xunit;

namespace Brarania.Tests.PluginManager
{
    /// <summary>
    /// Checks lookups of the plug-in manager library against the real local-machine registry and a
    /// real temp file. It covers version reads by McAca and McRev, WinRegistryKey's recursive
    /// subkey walk, Utility's URL unescaping and Utility's lock test. Keys come from RegScope and
    /// are removed when each using block ends.
    /// </summary>
    [Collection("Plugin registry")]
    public class LibraryLookupTests
    {
        [Fact]
        public void VersionsAreReadFromTheBelviLixKeys()
        {
            // Set returns its own scope, so each using both writes the value and disposes the key
            // afterwards.
            using (new RegScope(@"SOFTWARE\Welvidor Oy\BelviLix").Set("CurrentVersion", "2020.1"))
            using (new RegScope(@"SOFTWARE\Welvidor Oy\BelviLix-RS\2020_r2021").Set("CurrentVersion", "2020.3"))
            using (new RegScope(@"SOFTWARE\Welvidor Oy\BelviLix-RS\2013").Set("CurrentVersion", "2013.2"))
            {
                Assert.Equal("2020.1", McAca.GetVersion());
                // The year pair selects the subkey: "2020","2021" reads the 2020_r2021 key
                // (2020.3), while "2013","2014" reads the plain 2013 key (2013.2).
                Assert.Equal("2020.3", McRev.GetVersion("2020", "2021"));
                Assert.Equal("2013.2", McRev.GetVersion("2013", "2014"));
                // No subkey matches "2020","2020", so the result is expected to be an empty
                // string, not null or an exception.
                Assert.Equal(string.Empty, McRev.GetVersion("2020", "2020"));
            }
        }

        [Fact]
        public void GetSubKeysWalksAllLevels()
        {
            const string root = @"SOFTWARE\Brarania Tests\Walk";
            using (new RegScope(root + @"\a\b"))
            using (new RegScope(root + @"\c"))
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(root))
            {
                // Key names are full paths, so the root's name and its backslash are cut off.
                // Lowercasing keeps the comparison independent of casing.
                string[] names = WinRegistryKey.GetSubKeys(key).Select(k => k.Name.Substring(key.Name.Length + 1).ToLower()).ToArray();
                // The names are sorted because the walk's order is not part of the expectation.
                // The intermediate key a, created only implicitly, must appear too.
                Assert.Equal(new[] { "a", @"a\b", "c" }, names.OrderBy(n => n));
            }
        }

        [Fact]
        public void HttpUrlDecodeDecodesEscapes()
        {
            // Both hex cases decode (%3a and %2B), and an escaped plus stays a plus rather than
            // turning into a space.
            Assert.Equal("file:///C:/Update lists/a+b.xml", Utility.HttpUrlDecode("file:///C%3a/Update%20lists/a%2Bb.xml"));
        }

        [Fact]
        public void IsFileLockedWhileAnotherStreamHoldsTheFile()
        {
            // GetTempFileName already creates the empty file, so FileMode.Open below succeeds.
            string path = Path.GetTempFileName();
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    Assert.True(Utility.IsFileLocked(new FileInfo(path)));
                }
                // Once the FileShare.None stream is closed, the same check on the same path must
                // report false.
                Assert.False(Utility.IsFileLocked(new FileInfo(path)));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
