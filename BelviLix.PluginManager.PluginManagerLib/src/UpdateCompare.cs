/*
 * Works out which plugin data files in a local folder need updating from a remote list, downloads
 * the chosen ones, and keeps per-file state. The caller sets Location, SelectedProgram, Content,
 * PathInUserComputer and optionally Disciplines and SelectedProgramVersion. It then calls
 * CompareUpdates, which picks a remote list URL and runs the product-database or symbol
 * comparison. A comparison scans the folder into fileTable, filters remote entries by extension,
 * discipline and program version, and sorts the rest into FileUpdates, FileReplacements and
 * FileNewOnes. DownloadUpdate fetches an entry and edits fileTable, SetUpdateMode and
 * ResetUpdateModes change its modes, and UpdateInfo writes it to disk; all of these need a prior
 * comparison, since fileTable stays null until then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace BelviLix.PluginManager.PluginManagerLib
{

    public class UpdateCompare
    {
        /// <summary>
        /// Local files known to this instance, keyed by lower-cased file name. Each comparison
        /// rebuilds it, and downloads and mode changes then edit it in memory until UpdateInfo
        /// saves it. While it is null, the methods that use it do nothing or return a default.
        /// </summary>
        private Dictionary<String, FileItem> fileTable;

        /// <summary>
        /// Address of the remote update list. CompareUpdates overwrites it from Location.ListURLs,
        /// so a value set beforehand only matters when a compare method is called directly.
        /// </summary>
        private String remoteUrl;
        private String pathInUserComputer;

        private Location location;
        private String selectedProgram;
        /// <summary>
        /// Installed version as "main" or "main.sub" digits, parsed by VersionMatch. A non-numeric
        /// part throws FormatException out of the comparison, and a main part of 0 rejects every
        /// file that lists the selected program.
        /// </summary>
        private String selectedProgramVersion;
        /// <summary>
        /// Selects the data kind in CompareUpdates: "product" or "symbols". Any other value leaves
        /// all three result maps empty.
        /// </summary>
        private String content;
        /// <summary>
        /// Disciplines installed for the user. A remote file that lists disciplines is kept only if
        /// at least one of them is in here.
        /// </summary>
        private IList<String> disciplines;

        /// <summary>
        /// Results of the last comparison, each keyed by lower-cased file name with the remote
        /// entry as value. They hold, in order, remote files that supersede a local file named in
        /// their Replaces list, newer versions of files already present, and files with no local
        /// counterpart. One comparison puts a file into at most one of them.
        /// </summary>
        private Dictionary<String, FileUpdate> fileReplacements;
        private Dictionary<String, FileUpdate> fileUpdates;
        private Dictionary<String, FileUpdate> fileNewOnes;
        /// <summary>
        /// Message of the latest DownloadUpdate failure. It is not cleared on success, so read it
        /// only after a false return.
        /// </summary>
        private String lastError;

        //Getters and setters
        public String RemoteUrl
        {
            get { return remoteUrl; }
            set { this.remoteUrl = value; }
        }

        public String PathInUserComputer
        {
            get { return pathInUserComputer; }
            set { this.pathInUserComputer = value; }
        }

        public Location Location
        {
            get { return location; }
            set { this.location = value; }
        }

        public String SelectedProgram
        {
            get { return selectedProgram; }
            set { this.selectedProgram = value; }
        }

        public String SelectedProgramVersion
        {
            get { return selectedProgramVersion; }
            set { this.selectedProgramVersion = value; }
        }

        public String Content
        {
            get { return content; }
            set { this.content = value; }
        }

        /// <summary>
        /// DisciplineMatch replaces a null value with an empty list, after which only remote files
        /// that list no discipline pass the filter.
        /// </summary>
        public IList<String> Disciplines
        {
            get { return disciplines; }
            set { this.disciplines = value; }
        }

        public Dictionary<String, FileUpdate> FileReplacements
        {
            get { return fileReplacements; }
            set { this.fileReplacements = value; }
        }

        public Dictionary<String, FileUpdate> FileUpdates
        {
            get { return fileUpdates; }
            set { this.fileUpdates = value; }
        }

        public Dictionary<String, FileUpdate> FileNewOnes
        {
            get { return fileNewOnes; }
            set { this.fileNewOnes = value; }
        }

        public String LastError
        {
            get { return lastError; }
            set { this.lastError = value; }
        }


        /// <summary>
        /// Clears the three result maps, then chooses the remote list and comparison from Content
        /// and SelectedProgram. Both program codes lead to the same branch for a given Content; for
        /// example, "symbols" with "mcrev" reads ListURLs["2dsymbols"] and compares .mcs files. The
        /// compare methods add to these maps without creating them, so calling them directly needs
        /// an earlier CompareUpdates.
        /// </summary>
        public void CompareUpdates()
        {
            this.FileReplacements = new Dictionary<String, FileUpdate>();
            this.FileUpdates = new Dictionary<String, FileUpdate>();
            this.FileNewOnes = new Dictionary<String, FileUpdate>();

            if (this.Content.Equals("product") && this.SelectedProgram.Equals("mcaca"))
            {//BelviLix for AutoCAD and product database updates
                this.RemoteUrl = this.Location.ListURLs["databases"];
                this.CompareProductDatabaseUpdates();
            }
            if (this.Content.Equals("product") && this.SelectedProgram.Equals("mcrev"))
            {//BelviLix for Revit and product database updates
                this.RemoteUrl = this.Location.ListURLs["databases"];
                this.CompareProductDatabaseUpdates();
            }
            if (this.Content.Equals("symbols") && this.SelectedProgram.Equals("mcaca"))
            {//BelviLix for AutoCAD and 2D symbol updates
                this.RemoteUrl = this.Location.ListURLs["2dsymbols"];
                this.Compare2DSymbolsUpdates();
            }
            if (this.Content.Equals("symbols") && this.SelectedProgram.Equals("mcrev"))
            {//BelviLix for Revit and 2D symbol updates
                this.RemoteUrl = this.Location.ListURLs["2dsymbols"];
                this.Compare2DSymbolsUpdates();
            }
        }

        /// <summary>
        /// Saves the in-memory fileTable, including modes and dates changed by downloads, to
        /// PathInUserComputer through UpdateInfoWriter. It does nothing before a comparison or
        /// without a path.
        /// </summary>
        public void UpdateInfo()
        {
            if (this.fileTable != null && !String.IsNullOrEmpty(this.PathInUserComputer))
            {
                List<FileItem> writedata = new List<FileItem>();
                foreach (FileItem item in this.fileTable.Values)
                {
                    writedata.Add(item);
                }
                UpdateInfoWriter infoWriter = new UpdateInfoWriter();
                infoWriter.DataDirectory = this.PathInUserComputer;
                infoWriter.WriteUpdateInfo(writedata);
            }
        }

        /// <summary>
        /// Same as the two-argument form with removeReplacement false, so replaced local files are
        /// kept and only marked "No".
        /// </summary>
        public bool DownloadUpdate(FileUpdate fileUpdate)
        {
            return this.DownloadUpdate(fileUpdate, false);
        }

        /// <summary>
        /// Fetches fileUpdate.URL into a temporary file, checks its size and copies it into
        /// PathInUserComputer, overwriting any existing copy. Returns true only when the copy was
        /// made; any failure returns false and sets LastError, including exceptions from the
        /// download or copy. fileTable changes stay in memory until UpdateInfo runs. Without a
        /// fileTable or a non-empty PathInUserComputer it returns false and leaves LastError
        /// untouched.
        /// </summary>
        public bool DownloadUpdate(FileUpdate fileUpdate, bool removeReplacement)
        {
            bool updateSuccess = false;

            if (this.fileTable != null && this.PathInUserComputer != null
                && !this.PathInUserComputer.Equals(String.Empty))
            {
                using (WebClient webClient = new WebClient())
                {
                    try
                    {
                        //Header is required by the update site
                        //Response -> Remote server returned an error: (403) Forbidden.
                        webClient.Headers.Add("User-Agent", "McCheckForUpdates/2013.11");

                        //Get temporary file name and open for writing
                        String localfile = Path.GetTempFileName();
                        // Only the file-name part is used, so a Name with folders still lands
                        // directly in PathInUserComputer. The same name, lower-cased, is the
                        // fileTable key.
                        String filename = Path.GetFileName(fileUpdate.Name);

                        //Copy remote file to local file
                        using (Stream source = webClient.OpenRead(fileUpdate.URL))
                        using (FileStream fs = File.Open(localfile, FileMode.Append))
                        {
                            // GetTempFileName created the file empty, so opening it in append mode
                            // writes the download from offset zero.
                            Utility.StreamCopy(source, fs);
                            source.Close();
                            fs.Flush();
                            fs.Close();
                        }

                        //Add 12 hours to date because otherwise file can appear older
                        //depending in timezone used
                        DateTime newTime = fileUpdate.Date;
                        // Only exact-midnight values are shifted. For example, a remote date at
                        // 00:00 gives local creation and write times of 12:00 that day, while
                        // fileTable still stores the unshifted fileUpdate.Date.
                        if (fileUpdate.Date.Hour == 0 &&
                            fileUpdate.Date.Minute == 0)
                        {
                            newTime = fileUpdate.Date.AddHours(12);
                        }

                        //Check downloaded file size
                        FileInfo info = new FileInfo(localfile);
                        // Accepts a non-empty file whose length equals fileUpdate.Size, or any
                        // non-empty file when Size is 0, which this test treats as unknown.
                        if (info.Length != 0 &&
                            (fileUpdate.Size == 0 || info.Length == fileUpdate.Size))
                        {
                            //Copy downloaded file to user computer and set file date same as remote file
                            File.Copy(localfile, PathInUserComputer + "\\" + filename, true);
                            File.SetCreationTime(PathInUserComputer + "\\" + filename, newTime);
                            File.SetLastWriteTime(PathInUserComputer + "\\" + filename, newTime);

                            // An existing entry keeps its UpdateMode and only takes the new name
                            // casing and remote date. The replacement handling below runs only for
                            // files not yet in the table.
                            if (fileTable.ContainsKey(filename.ToLower()))
                            {
                                fileTable[filename.ToLower()].Name = filename;
                                fileTable[filename.ToLower()].Date = fileUpdate.Date;
                            }
                            else
                            {
                                FileItem newItem = new FileItem();
                                newItem.Name = filename;
                                newItem.Date = fileUpdate.Date;
                                newItem.UpdateMode = "Ask";
                                fileTable.Add(filename.ToLower(), newItem);

                                //Update info about changed old file that is not anymore used
                                IList<String> replacesList = fileUpdate.Replaces;
                                // Each replaced file still in fileTable and not in mode "No" is
                                // handled in one of two ways. With removeReplacement it is deleted
                                // along with its table entry; otherwise it is marked "No". The
                                // mark makes later comparisons skip it, and a failed delete falls
                                // back to that mark.
                                if (replacesList != null && replacesList.Count > 0)
                                {
                                    foreach (String replacesFile in replacesList)
                                    {
                                        if (fileTable.ContainsKey(replacesFile.ToLower()))
                                        {
                                            FileItem curr = fileTable[replacesFile.ToLower()];
                                            if (!curr.UpdateMode.ToLower().Equals("no"))
                                            {
                                                if (removeReplacement)
                                                {
                                                    try
                                                    {
                                                        String name = Path.GetFileName(replacesFile);
                                                        String todel = this.PathInUserComputer + "\\" + name;
                                                        File.Delete(todel);
                                                        this.fileTable.Remove(replacesFile.ToLower());
                                                    }
                                                    catch
                                                    {
                                                        curr.UpdateMode = "No";
                                                    }
                                                }
                                                else
                                                {
                                                    curr.UpdateMode = "No";
                                                }
                                            }
                                        }

                                    }
                                }

                            }
                            updateSuccess = true;
                        }
                        else
                        {
                            // The size test failed; this tells an empty download apart from a
                            // length that differs from fileUpdate.Size.
                            if (info.Length == 0)
                            {
                                this.LastError = Properties.Resources.DownloadedFileSizeZero;
                            }
                            else
                            {
                                this.LastError = Properties.Resources.FileSizeNotMatch;
                            }
                        }

                        // The temporary file is removed after both the accepted and the rejected
                        // download. A failed delete is ignored because the result is already
                        // decided.
                        if (File.Exists(localfile))
                        {
                            try
                            {
                                File.Delete(localfile);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the download, copy or timestamp steps end here as the
                        // message, and the result stays false.
                        this.LastError = ex.Message;
                    }
                }
            }
            return updateSuccess;
        }

        /// <summary>
        /// Looks up the key exactly as given, unlike the other methods, so the caller must pass the
        /// lower-cased file name. Returns default(DateTime), i.e. DateTime.MinValue, when there is
        /// no table or no entry.
        /// </summary>
        public DateTime InstalledFileDate(string fileitem)
        {
            DateTime dt = new DateTime();

            if (this.fileTable != null)
            {
                if (this.fileTable.ContainsKey(fileitem))
                {
                    dt = this.fileTable[fileitem].Date;
                }
            }
            return dt;
        }


        /// <summary>
        /// Sets a file's mode under its lower-cased key. An unknown name gets a new entry with only
        /// Name and UpdateMode and a default Date, which UpdateInfo still writes out. Mode "No", in
        /// any casing, makes comparisons skip the file; with no table nothing happens.
        /// </summary>
        public void SetUpdateMode(String filename, String mode)
        {
            if (this.fileTable != null)
            {
                if (this.fileTable.ContainsKey(filename.ToLower()))
                {
                    this.fileTable[filename.ToLower()].UpdateMode = mode;
                }
                else
                {
                    FileItem newone = new FileItem();
                    newone.Name = filename;
                    newone.UpdateMode = mode;
                    this.fileTable.Add(filename.ToLower(), newone);
                }
            }
        }

        /// <summary>
        /// Puts every known file back to "Ask". Only the item objects change, so enumerating Keys
        /// while doing it is allowed.
        /// </summary>
        public void ResetUpdateModes()
        {
            if (this.fileTable != null)
            {
                foreach (String key in this.fileTable.Keys)
                {
                    this.fileTable[key].UpdateMode = "Ask";
                }
            }
        }

        /// <summary>
        /// Rebuilds fileTable from the .qpd files that FileItemReader finds in PathInUserComputer,
        /// then reads the remote list from RemoteUrl. Each compatible remote .qpd entry is sorted
        /// into one result map. An empty path throws ApplicationException, with the program named
        /// for the two known codes.
        /// </summary>
        public void CompareProductDatabaseUpdates()
        {
            if (!String.IsNullOrEmpty(this.PathInUserComputer))
            {
                AccessCheck.CheckAllAccess(this.PathInUserComputer);

                //Check all .qpd files at album (local path)
                FileItemReader reader = new FileItemReader();
                reader.DataDirectory = this.PathInUserComputer;
                reader.Extension = ".qpd";
                IList<FileItem> currentFiles = reader.ReadItems();
                this.fileTable = new Dictionary<string, FileItem>();
                foreach (FileItem item in currentFiles)
                {
                    // Local names are lower-cased for the key, so two local files differing only
                    // in case make Add throw ArgumentException.
                    this.fileTable.Add(item.Name.ToLower(), item);
                }

                //Check remote versions
                IList<FileUpdate> remoteUpdates = FileUpdateReader.ReadFileUpdates(this.RemoteUrl);

                foreach (FileUpdate info in remoteUpdates)
                {
                    // A remote entry is compatible only if it passes every test: a .qpd extension
                    // in any casing, a discipline match, and VersionMatch for each Programs entry
                    // naming SelectedProgram. Entries for other programs are ignored, and the
                    // version test is skipped when SelectedProgram or SelectedProgramVersion is
                    // empty.
                    bool compatibleWithApp = Path.GetExtension(info.Name).ToLower().Equals(".qpd");

                    //Check that discipline of file match installed app
                    compatibleWithApp &= this.DisciplineMatch(info.Disciplines);

                    //Check also if version of belvilix match
                    if (!String.IsNullOrEmpty(this.SelectedProgramVersion) &&
                        !String.IsNullOrEmpty(this.SelectedProgram))
                    {
                        if (info.Programs != null)
                        {
                            foreach (ProgramVersion version in info.Programs)
                            {
                                if (!String.IsNullOrEmpty(version.ProgramName) &&
                                    version.ProgramName.Equals(this.SelectedProgram))
                                {
                                    // Because of &=, one failing Programs entry for the selected
                                    // program rejects the file even if another entry for the same
                                    // program passes.
                                    compatibleWithApp &= this.VersionMatch(version);
                                }
                            }
                        }
                    }

                    if (compatibleWithApp)
                    {
                        bool oldversionexists = false;
                        // The remote name is reduced to a lower-cased file name so it matches the
                        // fileTable keys.
                        String nameonly = Path.GetFileName(info.Name).ToLower();


                        //Check if file exists at album
                        if (this.fileTable.ContainsKey(nameonly))
                        {
                            //Check if new version
                            FileItem localFileItem = this.fileTable[nameonly];
                            // A file already present is offered only when its mode is not "No" and
                            // the remote date is later; an equal date counts as up to date.
                            if (!localFileItem.UpdateMode.ToLower().Equals("no"))
                            {
                                if (localFileItem.Date < info.Date)
                                {
                                    this.FileUpdates.Add(nameonly, info);
                                }
                            }
                        }
                        else
                        {
                            //Check if it is replacement for some old file
                            foreach (String repl in info.Replaces)
                            {
                                // A file not present locally counts as a replacement once any name
                                // in its Replaces list is present. Example: remote b.qpd replaces
                                // a.qpd, which is local in mode "Ask", so b.qpd goes into
                                // FileReplacements. If a.qpd is in mode "No", b.qpd goes into
                                // neither map, because oldversionexists is still set.
                                if (this.fileTable.ContainsKey(repl.ToLower()))
                                {
                                    if (!this.FileReplacements.ContainsKey(nameonly))
                                    {
                                        oldversionexists = true;

                                        FileItem localFileItem = this.fileTable[repl.ToLower()];
                                        if (!localFileItem.UpdateMode.ToLower().Equals("no"))
                                        {
                                            this.FileReplacements.Add(nameonly, info);
                                        }
                                    }
                                }
                            }
                            // Only remote files that replace nothing present locally count as new.
                            if (!oldversionexists)
                            {
                                this.FileNewOnes.Add(nameonly, info);
                            }
                        }
                    }
                }
            }
            else
            {
                String forprogram = String.Empty;
                if (this.SelectedProgram.Equals("mcaca"))
                {
                    forprogram = "(BelviLix for AutoCAD)";
                }
                if (this.SelectedProgram.Equals("mcrev"))
                {
                    forprogram = "(BelviLix for Revit)";
                }
                throw new ApplicationException(Properties.Resources.CanNotFindProductDatabasePath + forprogram);
            }
        }

        /// <summary>
        /// Same steps and rules as CompareProductDatabaseUpdates, applied to .mcs symbol files,
        /// with its own message for a missing path.
        /// </summary>
        public void Compare2DSymbolsUpdates()
        {

            if (this.PathInUserComputer != null && !this.PathInUserComputer.Equals(String.Empty))
            {
                AccessCheck.CheckAllAccess(this.PathInUserComputer);

                //Check all .mcs files at album
                FileItemReader reader = new FileItemReader();
                reader.DataDirectory = this.PathInUserComputer;
                reader.Extension = ".mcs";
                IList<FileItem> currentFiles = reader.ReadItems();

                this.fileTable = new Dictionary<string, FileItem>();
                foreach (FileItem item in currentFiles)
                {
                    this.fileTable.Add(item.Name.ToLower(), item);
                }

                //Check remote updates
                IList<FileUpdate> remoteUpdates = FileUpdateReader.ReadFileUpdates(this.RemoteUrl);

                //Check if need updates
                foreach (FileUpdate info in remoteUpdates)
                {
                    // The .mcs extension is checked in any casing; other extensions in the symbols
                    // list are skipped.
                    bool compatibleWithApp = Path.GetExtension(info.Name).ToLower().Equals(".mcs");

                    //Check that discipline of file match installed app
                    compatibleWithApp &= this.DisciplineMatch(info.Disciplines);

                    //Check also if version of belvilix match
                    if (!String.IsNullOrEmpty(this.SelectedProgramVersion) &&
                        !String.IsNullOrEmpty(this.SelectedProgram))
                    {
                        if (info.Programs != null)
                        {
                            foreach (ProgramVersion version in info.Programs)
                            {
                                if (!String.IsNullOrEmpty(version.ProgramName) &&
                                    version.ProgramName.Equals(this.SelectedProgram))
                                {
                                    compatibleWithApp &= this.VersionMatch(version);
                                }
                            }
                        }
                    }

                    if (compatibleWithApp)
                    {
                        bool oldversionexists = false;
                        String nameonly = Path.GetFileName(info.Name).ToLower();

                        //Check if file exists at album
                        if (this.fileTable.ContainsKey(nameonly))
                        {
                            //Check if new version
                            FileItem localFileItem = this.fileTable[nameonly];
                            if (!localFileItem.UpdateMode.ToLower().Equals("no"))
                            {
                                if (localFileItem.Date < info.Date)
                                {
                                    this.FileUpdates.Add(nameonly, info);
                                }
                            }
                        }
                        else
                        {
                            //Check if it is replacement for some old file
                            foreach (String repl in info.Replaces)
                            {
                                if (this.fileTable.ContainsKey(repl.ToLower()))
                                {
                                    if (this.FileReplacements.ContainsKey(nameonly) == false)
                                    {
                                        oldversionexists = true;

                                        FileItem localFileItem = this.fileTable[repl.ToLower()];
                                        if (!localFileItem.UpdateMode.ToLower().Equals("no"))
                                        {
                                            this.FileReplacements.Add(nameonly, info);
                                        }
                                    }
                                }
                            }
                            if (!oldversionexists)
                            {
                                this.FileNewOnes.Add(nameonly, info);
                            }
                        }
                    }
                }
            }
            else
            {
                String forprogram = String.Empty;
                if (this.SelectedProgram.Equals("mcaca"))
                {
                    forprogram = "(BelviLix for AutoCAD)";
                }
                if (this.SelectedProgram.Equals("mcrev"))
                {
                    forprogram = "(BelviLix for Revit)";
                }
                throw new ApplicationException(Properties.Resources.CanNotFindSymbolsPath + forprogram);
            }
        }

        /// <summary>
        /// True when the remote file lists no disciplines (null counts as none) or shares at least
        /// one with Disciplines, compared exactly and case-sensitively. For example, file
        /// [Electrical, Room] with Disciplines [Room] matches, but file [electrical] with
        /// Disciplines [Electrical] does not. As a side effect, a null Disciplines is replaced with
        /// an empty list.
        /// </summary>
        private bool DisciplineMatch(IList<String> list)
        {
            bool match = false;

            if (list == null)
            {
                list = new List<String>();
            }
            if (this.Disciplines == null)
            {
                this.Disciplines = new List<String>();
            }

            if (list.Count == 0)
            {
                match = true;
            }
            else
            {
                foreach (String current in list)
                {
                    if (this.Disciplines.Contains(current))
                    {
                        match = true;
                        break;
                    }
                }
            }
            return match;
        }

        /// <summary>
        /// Splits SelectedProgramVersion at its first '.' into integer main and sub parts and
        /// checks them against the entry's optional minimum and maximum. Example: installed 7.2
        /// against a minimum of 7.1 passes (same main, 1 &lt;= 2), and a maximum of 7.1 then
        /// rejects it (same main, 1 &lt; 2). Parts compare as integers, so 3.10 is newer than 3.9.
        /// </summary>
        private bool VersionMatch(ProgramVersion version)
        {
            bool match = false;

            int mainversion = 0;
            int subversion = 0;
            if (!String.IsNullOrEmpty(this.SelectedProgramVersion))
            {
                // A version without a dot has sub 0, so "7" behaves like "7.0".
                if (this.SelectedProgramVersion.Contains("."))
                {
                    int indx = this.SelectedProgramVersion.IndexOf(".");
                    String sub = this.SelectedProgramVersion.Substring(indx + 1);
                    String main = this.SelectedProgramVersion.Substring(0, indx);
                    mainversion = Int32.Parse(main);
                    subversion = Int32.Parse(sub);
                }
                else
                {
                    mainversion = Int32.Parse(this.SelectedProgramVersion);
                }
            }
            // A main part of 0, as in "0.5", rejects the entry.
            if (mainversion == 0)
            {
                return false;
            }

            // No minimum means any installed version meets the lower bound. A minimum without a
            // dot compares main parts only, so 6 accepts 6.x and 7.x.
            if (String.IsNullOrEmpty(version.ProgramMinVersion))
            {
                match = true;
            }
            else
            {
                if (version.ProgramMinVersion.Contains("."))
                {
                    int indx = version.ProgramMinVersion.IndexOf(".");
                    String sub = version.ProgramMinVersion.Substring(indx + 1);
                    String main = version.ProgramMinVersion.Substring(0, indx);
                    int fileminmain = Int32.Parse(main);
                    int fileminsub = Int32.Parse(sub);
                    if (fileminmain == mainversion && fileminsub <= subversion)
                    {
                        match = true;
                    }
                    else if (fileminmain < mainversion)
                    {
                        match = true;
                    }
                }
                else if (Int32.Parse(version.ProgramMinVersion) <= mainversion)
                {
                    match = true;
                }
            }
            // The maximum can only turn match off, so an entry that failed the minimum stays
            // rejected. A dotted maximum of 7.1 allows 7.0 and 7.1 but not 7.2 or 8.x.
            if (!String.IsNullOrEmpty(version.ProgramMaxVersion))
            {
                if (version.ProgramMaxVersion.Contains("."))
                {
                    int indx = version.ProgramMaxVersion.IndexOf(".");
                    String sub = version.ProgramMaxVersion.Substring(indx + 1);
                    String main = version.ProgramMaxVersion.Substring(0, indx);
                    int filemaxmain = Int32.Parse(main);
                    int filemaxsub = Int32.Parse(sub);

                    if (filemaxmain == mainversion && filemaxsub < subversion)
                    {
                        match = false;
                    }
                    else if (filemaxmain < mainversion)
                    {
                        match = false;
                    }
                }
            }
            return match;
        }
    }
}
