using System;
using System.Collections.Generic;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class InstallPack
    {
        string _id;
        /// <summary>
        /// Plugin GUID (*unique*).
        /// </summary>
        public string Id { get { return _id; } set { _id = value; } }

        string _pluginName;
        /// <summary>
        /// File name to be shown to user.
        /// </summary>
        public string PluginName { get { return _pluginName; } set { _pluginName = value; } }

        string _version;
        /// <summary>
        /// File version.
        /// </summary>
        public string Version { get { return _version; } set { _version = value; } }

        DateTime _date;
        /// <summary>
        /// File publish date
        /// </summary>
        public DateTime Date { get { return _date; } set { _date = value; } }

        string _fileName;
        /// <summary>
        /// Name of the file to download
        /// </summary>
        public string FileName { get { return _fileName; } set { _fileName = value; } }

        long _fileSize;
        /// <summary>
        /// Size of file to download (in bytes)
        /// </summary>
        public long FileSize { get { return _fileSize; } set { _fileSize = value; } }

        string _uRL;
        /// <summary>
        /// URL to download file.
        /// </summary>
        public string URL { get { return _uRL; } set { _uRL = value; } }

        string _documentURL;
        /// <summary>
        /// URL to download update information.
        /// </summary>
        public string DocumentURL { get { return _documentURL; } set { _documentURL = value; } }

        string _description;
        /// <summary>
        /// Description of the update that will be shown to the user.
        /// </summary>
        public string Description { get { return _description; } set { _description = value; } }

        string _logoURL;
        /// <summary>
        /// Logo URL
        /// </summary>
        public string LogoURL { get { return _logoURL; } set { _logoURL = value; } }

        string _cpuArchitecture;
        /// <summary>
        /// CPU architecture: 32-bit, 64-bit or All.
        /// </summary>
        public string CpuArchitecture { get { return _cpuArchitecture; } set { _cpuArchitecture = value; } }

        List<string> _disciplines;
        /// <summary>
        /// List of disciplines/filters.
        /// </summary>
        public List<string> Disciplines { get { return _disciplines; } set { _disciplines = value; } }

        List<string> _changes;
        /// <summary>
        /// List of changes in the version.
        /// </summary>
        public List<string> Changes { get { return _changes; } set { _changes = value; } }

        List<string> _replaces;
        /// <summary>
        /// Array of GUIDs, overwrites the old versions.
        /// </summary>
        public List<string> Replaces { get { return _replaces; } set { _replaces = value; } }

        List<ProgramVersion> _programs;
        /// <summary>
        /// List of supported host programs.
        /// </summary>
        public List<ProgramVersion> Programs { get { return _programs; } set { _programs = value; } }

        string _previousInstallGuid;
        /// <summary>
        ///  GUID of the program that is already installed and should be replaced by newer version.
        /// </summary>
        public string PreviousInstallGuid { get { return _previousInstallGuid; } set { _previousInstallGuid = value; } }
    }
}
