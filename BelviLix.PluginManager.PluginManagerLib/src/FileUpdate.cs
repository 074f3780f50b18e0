using System;
using System.Collections.Generic;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class FileUpdate
    {
        string _name;
        /// <summary>
        /// Name of the file.
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }

        DateTime _date;
        /// <summary>
        /// Date when file has been updated.
        /// </summary>
        public DateTime Date { get { return _date; } set { _date = value; } }

        long _size;
        /// <summary>
        /// Size of file to download (in bytes)
        /// </summary>
        public long Size { get { return _size; } set { _size = value; } }

        string _url;
        /// <summary>
        /// URL to download file.
        /// </summary>
        public string URL { get { return _url; } set { _url = value; } }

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
        
        List<string> _disciplines;
        /// <summary>
        /// Array of disciplines for filtering.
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
    }
}
