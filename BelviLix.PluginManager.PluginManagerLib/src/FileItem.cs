using System;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class FileItem
    {
        string _name;
        /// <summary>
        /// Name of the file to update.
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }

        DateTime _date;
        /// <summary>
        /// Date of the file version in file update info.
        /// </summary>
        public DateTime Date { get { return _date; } set { _date = value; } }

        string _updateMode;
        /// <summary>
        /// File update mode allowed values are: Ask, Auto, Never, No.
        /// </summary>
        public string UpdateMode { get { return _updateMode; } set { _updateMode = value; } }
    }
}
