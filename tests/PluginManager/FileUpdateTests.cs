/*
 * Product-database and 2D-symbol updates of the plug-in manager library: comparing a local folder and
 * its updateinfo.xml with a remote list, downloading updates, update modes; and the install-pack Downloader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelviLix.PluginManager.PluginManagerLib;
using BelviLix.PluginManager.PluginManagerLib.Properties;
using Xunit;
using static Brarania.Tests.PluginManager.Xml;

namespace Brarania.Tests.PluginManager
{
    /// <summary>
    /// Each test builds a local album folder and a remote folder. The remote list is an XML file
    /// that remote.Url serves, and the static Xml helpers build its text.
    /// </summary>
    public class FileUpdateTests
    {
        /// <summary>
        /// Runs once for product databases (.qpd in the "databases" list) and once for symbols
        /// (.mcs in "2dsymbols"). otherExt adds a file of the other kind, which must be ignored.
        /// </summary>
        [Theory]
        [InlineData("product", "databases", ".qpd", ".mcs")]
        [InlineData("symbols", "2dsymbols", ".mcs", ".qpd")]
        public void CompareUpdatesSortsUpdatedReplacementAndNewFiles(string content, string listName, string ext, string otherExt)
        {
            using (var album = new TempDir())
            using (var remote = new TempDir())
            {
                // Local files a, b and old each contain their own name. note.txt has an extension
                // that matches neither kind.
                foreach (string name in new[] { "a", "b", "old" })
                {
                    album.File(name + ext, name);
                }
                album.File("note.txt", "");
                // updateinfo.xml dates a and b 2020-01-01, older than the list's 2021 date. a's
                // mode is Ask and b's is No.
                new UpdateInfoWriter { DataDirectory = album.Path }.WriteUpdateInfo(new List<FileItem>
                {
                    new FileItem { Name = "a" + ext, Date = new DateTime(2020, 1, 1), UpdateMode = "Ask" },
                    new FileItem { Name = "b" + ext, Date = new DateTime(2020, 1, 1), UpdateMode = "No" }
                });
                // The list offers newer a and b, "new" replacing OLD (upper case, while the local
                // file is "old"), fresh, a file of the other kind, "late" needing mcaca 2021.1
                // (above the selected 2020.5), and "electrical" for a discipline that is not
                // selected.
                UpdateCompare compare = Compare(content, listName, album, remote.Url("list.xml", Files(
                    File("a" + ext), File("b" + ext), File("new" + ext, Strings("Replaces", "OLD" + ext)), File("fresh" + ext),
                    File("other" + otherExt), File("late" + ext, E("Programs", Program("mcaca", "2021.1"))),
                    File("electrical" + ext, Strings("Disciplines", "Electrical")))));

                compare.CompareUpdates();

                // Only a counts as an update; b is dropped by its No mode. "new" is a replacement
                // even though the case differs. Only fresh is new; late, electrical and other are
                // filtered out.
                Assert.Equal(new[] { "a" + ext }, compare.FileUpdates.Keys);
                Assert.Equal(new[] { "new" + ext }, compare.FileReplacements.Keys);
                Assert.Equal(new[] { "fresh" + ext }, compare.FileNewOnes.Keys);
            }
        }

        [Theory]
        [InlineData("product", "mcaca", "(BelviLix for AutoCAD)")]
        [InlineData("symbols", "mcrev", "(BelviLix for Revit)")]
        public void CompareUpdatesReportsAMissingLocalFolder(string content, string program, string suffix)
        {
            // PathInUserComputer is not set, so the comparison fails before reading any list.
            var compare = new UpdateCompare
            {
                Content = content,
                SelectedProgram = program,
                Location = new Location { ListURLs = new Dictionary<string, string> { { "databases", "x" }, { "2dsymbols", "x" } } }
            };
            var ex = Assert.Throws<ApplicationException>(() => compare.CompareUpdates());
            // The message is the resource text for the content kind followed by the program's
            // display name in parentheses.
            Assert.Equal((content == "product" ? Resources.CanNotFindProductDatabasePath : Resources.CanNotFindSymbolsPath) + suffix, ex.Message);
        }

        /// <summary>
        /// Selected versions "2020.0" and "2020" must both accept a file needing 2019.1 and one
        /// needing exactly 2020.
        /// </summary>
        [Theory]
        [InlineData("2020.0")]
        [InlineData("2020")]
        public void CompareUpdatesTakesYearVersions(string version)
        {
            using (var album = new TempDir())
            using (var remote = new TempDir())
            {
                UpdateCompare compare = Compare("product", "databases", album, remote.Url("list.xml", Files(
                    File("since.qpd", E("Programs", Program("mcaca", "2019.1"))), File("year.qpd", E("Programs", Program("mcaca", "2020"))))));
                compare.SelectedProgramVersion = version;
                compare.CompareUpdates();
                Assert.Equal(new[] { "since.qpd", "year.qpd" }, compare.FileNewOnes.Keys);
            }
        }

        [Fact]
        public void DownloadUpdateStoresTheFileAndUpdateInfoRemembersIt()
        {
            using (var album = new TempDir())
            using (var remote = new TempDir())
            {
                // The remote files are 8 bytes ("new data") and 10 bytes ("new data 2"), matching
                // their listed sizes. fresh lists Size 9 but points at the 8-byte file, so its
                // download must fail.
                album.File("old.qpd", "old");
                album.File("old2.qpd", "old2");
                // File URIs let the download run over local files, with no network.
                string url = new Uri(remote.File("new.qpd", "new data")).AbsoluteUri;
                string url2 = new Uri(remote.File("new2.qpd", "new data 2")).AbsoluteUri;
                UpdateCompare compare = Compare("product", "databases", album, remote.Url("list.xml", Files(
                    File("new.qpd", E("Size", "8"), E("URL", url), Strings("Replaces", "old.qpd")),
                    File("new2.qpd", E("Size", "10"), E("URL", url2), Strings("Replaces", "old2.qpd")),
                    File("fresh.qpd", E("Size", "9"), E("URL", url)))));
                compare.CompareUpdates();

                Assert.True(compare.DownloadUpdate(compare.FileReplacements["new.qpd"]));
                // After this call old2.qpd is gone, while old.qpd, replaced without true, stays
                // (see the keys asserted below).
                Assert.True(compare.DownloadUpdate(compare.FileReplacements["new2.qpd"], true));
                // The failed download leaves no fresh.qpd behind and sets LastError to the size
                // mismatch.
                Assert.False(compare.DownloadUpdate(compare.FileNewOnes["fresh.qpd"]));
                Assert.Equal(Resources.FileSizeNotMatch, compare.LastError);
                Assert.False(System.IO.File.Exists(Path.Combine(album.Path, "fresh.qpd")));
                Assert.False(System.IO.File.Exists(Path.Combine(album.Path, "old2.qpd")));
                string stored = Path.Combine(album.Path, "new.qpd");
                Assert.Equal("new data", System.IO.File.ReadAllText(stored));
                // The stored file's last-write time is expected to be noon local time on
                // 2021-01-01, the list entry's date.
                Assert.Equal(new DateTime(2021, 1, 1, 12, 0, 0), System.IO.File.GetLastWriteTime(stored));

                // After UpdateInfo, updateinfo.xml lists both downloads with the list date. The
                // kept old.qpd is marked No, so it is not offered again.
                compare.UpdateInfo();
                Dictionary<string, FileItem> items = new FileItemReader { DataDirectory = album.Path, Extension = ".qpd" }
                    .ReadItems().ToDictionary(i => i.Name);
                Assert.Equal(new[] { "new.qpd", "new2.qpd", "old.qpd" }, items.Keys.OrderBy(k => k));
                Assert.Equal(new DateTime(2021, 1, 1), items["new.qpd"].Date);
                Assert.Equal("No", items["old.qpd"].UpdateMode);

                // Comparing again offers nothing for the downloaded files. Only fresh, whose
                // download failed, is still new.
                compare.CompareUpdates();
                Assert.Empty(compare.FileUpdates);
                Assert.Empty(compare.FileReplacements);
                Assert.Equal(new[] { "fresh.qpd" }, compare.FileNewOnes.Keys);
            }
        }

        [Fact]
        public void UpdateModeNoHidesAFileUntilTheModesAreReset()
        {
            using (var album = new TempDir())
            using (var remote = new TempDir())
            {
                UpdateCompare compare = Compare("product", "databases", album, remote.Url("list.xml", Files(File("fresh.qpd"))));
                compare.CompareUpdates();
                // The mode is set for "Fresh.qpd" yet hides fresh.qpd. UpdateInfo is called after
                // each mode change, before comparing again.
                compare.SetUpdateMode("Fresh.qpd", "No");
                compare.UpdateInfo();
                compare.CompareUpdates();
                Assert.Empty(compare.FileNewOnes);

                compare.ResetUpdateModes();
                compare.UpdateInfo();
                compare.CompareUpdates();
                Assert.Equal(new[] { "fresh.qpd" }, compare.FileNewOnes.Keys);
            }
        }

        [Fact]
        public void DownloadCopiesThePackWithProgressAndKeepsEarlierCopies()
        {
            using (var dir = new TempDir())
            {
                // 10,000 bytes from a Random seeded with 1 give the same content on every run. The
                // check below expects more than one progress report for them.
                byte[] data = new byte[10000];
                new Random(1).NextBytes(data);
                string source = Path.Combine(dir.Path, "source.bin");
                System.IO.File.WriteAllBytes(source, data);
                string target = Directory.CreateDirectory(Path.Combine(dir.Path, "target")).FullName;
                // FileSize matches the data length, so the size check passes.
                var pack = new InstallPack { FileName = "Pack.msi", FileSize = data.Length, URL = new Uri(source).AbsoluteUri };
                var progress = new Progress();
                var downloader = new Downloader { ProgressListener = progress };

                Assert.True(downloader.Download(pack, target));
                Assert.Equal(data, System.IO.File.ReadAllBytes(downloader.FilePath));
                // Reports must be more than one, non-decreasing (sorting leaves them unchanged)
                // and end at the full 10,000 bytes.
                Assert.True(progress.Reports.Count > 1);
                Assert.Equal(progress.Reports.OrderBy(r => r), progress.Reports);
                Assert.Equal(data.Length, progress.Reports.Last());

                // Without the overwrite flag a second download keeps Pack.msi and writes "Pack
                // (2).msi". With true it writes Pack.msi again, so the folder holds two files.
                Assert.True(downloader.Download(pack, target));
                Assert.EndsWith("Pack (2).msi", downloader.FilePath);
                Assert.True(downloader.Download(pack, target, true));
                Assert.EndsWith("Pack.msi", downloader.FilePath);
                Assert.Equal(2, Directory.GetFiles(target).Length);
            }
        }

        [Fact]
        public void DownloadReportsSizeErrors()
        {
            using (var dir = new TempDir())
            {
                string url = new Uri(dir.File("pack.msi", "12345")).AbsoluteUri;
                string empty = new Uri(dir.File("empty.msi", "")).AbsoluteUri;
                var downloader = new Downloader();

                // A FileSize of 4 against the 5-byte "12345" gives FileSizeNotMatch. An empty
                // source with no FileSize gives DownloadedFileSizeZero. A source that does not
                // exist gives some other error.
                Assert.False(downloader.Download(new InstallPack { FileName = "a.msi", FileSize = 4, URL = url }, dir.Path));
                Assert.Equal(Resources.FileSizeNotMatch, downloader.LastError);
                Assert.False(downloader.Download(new InstallPack { FileName = "b.msi", URL = empty }, dir.Path));
                Assert.Equal(Resources.DownloadedFileSizeZero, downloader.LastError);
                Assert.False(downloader.Download(new InstallPack { FileName = "c.msi", URL = url + ".none" }, dir.Path));
                Assert.NotEqual(Resources.DownloadedFileSizeZero, downloader.LastError);

                // A copy that fails part way leaves the target file closed.
                var failing = new Downloader { ProgressListener = new Progress { Fail = true } };
                // The listener's IOException becomes a false result, not a thrown exception, and
                // FilePath still names the target file.
                Assert.False(failing.Download(new InstallPack { FileName = "d.msi", URL = url }, dir.Path));
                Assert.False(Utility.IsFileLocked(new FileInfo(failing.FilePath)));
            }
        }

        /// <summary>
        /// Wraps the given FileUpdate entries in the list's ProductArray and products elements.
        /// </summary>
        static string Files(params string[] files)
        {
            return E("ProductArray", E("products", files));
        }

        /// <summary>
        /// Every entry is dated 2021-01-01, newer than the 2020 dates in updateinfo.xml. Extra
        /// elements follow in the order given.
        /// </summary>
        static string File(string name, params string[] more)
        {
            return E("FileUpdate", E("Name", name), E("Date", "2021-01-01T00:00:00"), string.Concat(more));
        }

        /// <summary>A comparison for mcaca 2020.5 and the Ventilation discipline on a local folder and a remote list.</summary>
        static UpdateCompare Compare(string content, string listName, TempDir album, string listUrl)
        {
            // PathInUserComputer is the album, where updateinfo.xml is read and written and
            // downloads are stored.
            return new UpdateCompare
            {
                Content = content,
                SelectedProgram = "mcaca",
                SelectedProgramVersion = "2020.5",
                Disciplines = new List<string> { "Ventilation" },
                PathInUserComputer = album.Path,
                Location = new Location { ListURLs = new Dictionary<string, string> { { listName, listUrl } } }
            };
        }

        /// <summary>
        /// Records every byte count reported. With Fail set it throws on the first report instead,
        /// so the copy stops part way.
        /// </summary>
        sealed class Progress : IDownloadProgressListener
        {
            public readonly List<long> Reports = new List<long>();
            public bool Fail;

            public void CurrentProgressStatus(long downloaded)
            {
                if (Fail)
                {
                    throw new IOException("Connection lost");
                }
                Reports.Add(downloaded);
            }
        }
    }
}
