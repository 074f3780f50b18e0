/*
 * Builds the list of updatable files in a data directory, together with per-file update settings.
 * Files found on disk start with update mode Ask. An optional updateinfo.xml in the same directory
 * then supplies dates and modes for them, and can add entries for absent files whose mode is No.
 * Both passes share one dictionary keyed by lower-cased file name, so the XML matches files
 * case-insensitively. Errors surface as ApplicationException.
 */
using BelviLix.PluginManager.PluginManagerLib.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class FileItemReader
    {
        /// <summary>
        /// Keyed by lower-case file name; replaced by a new dictionary on every ReadItems call.
        /// </summary>
        Dictionary<string, FileItem> items = new Dictionary<string, FileItem>();

        private string _dataDirectory;
        /// <summary>
        /// Directory that could contain file update information.
        /// Location of files that could be updated and update information file (UpdateInfo.xml).
        /// </summary>
        public string DataDirectory { get { return _dataDirectory; } set { _dataDirectory = value; } }

        private string _extension;
        /// <summary>
        /// File extension to search.
        /// </summary>
        public string Extension { get { return _extension; } set { _extension = value; } }

        public List<FileItem> ReadItems()
        {
            List<FileItem> list = new List<FileItem>();
            IList<string> files = null;
            items = new Dictionary<string, FileItem>();

            try
            {
                // A null or blank Extension lists every file; otherwise the pattern is * followed
                // by the extension, so .dll gives *.dll.
                if (Extension != null && !Extension.Trim().Equals(String.Empty))
                {
                    files = new List<string>(Directory.GetFiles(DataDirectory, "*" + Extension));
                }
                else
                {
                    files = new List<string>(Directory.GetFiles(DataDirectory));
                }
                foreach (string path in files)
                {
                    // Strips the directory and one separator, so DataDirectory is expected without
                    // a trailing separator.
                    string fileName = path.Substring(DataDirectory.Length + 1);
                    if (!fileName.ToLower().Equals("updateinfo.xml"))
                    {
                        FileItem item = new FileItem();
                        item.Name = fileName;
                        // Default mode for files that have no entry in updateinfo.xml.
                        item.UpdateMode = "Ask";
                        items.Add(fileName.ToLower(), item);
                    }
                }
            }
            catch (Exception en)
            {
                // Only the message is carried over; the original exception is not attached.
                throw new ApplicationException(en.Message);
            }

            string updateInfoFile = DataDirectory + "\\updateinfo.xml";

            if (File.Exists(updateInfoFile))
            {
                FileStream fs = new FileStream(updateInfoFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                XmlReader reader = null;
                
                try
                {
                    reader = XmlReader.Create(fs);

                    //<UpdateInfo>
                    if (reader.ReadToFollowing("UpdateInfo")) // read the UpdateInfo
                    {
                        //<Item>
                        while (reader.ReadToFollowing("Item")) // item
                        {
                            //<Name>
                            if (reader.ReadToFollowing("Name")) // read the name
                            {
                                string name = reader.ReadElementContentAsString().Trim();
                                string key = name.ToLower();

                                // Date and UpdateMode are read with ReadToNextSibling, which only
                                // moves forward, so they are picked up only when they follow Name
                                // and appear in that order.
                                if (items.ContainsKey(key))
                                {
                                    FileItem item = items[key];
                                    if (reader.ReadToNextSibling("Date"))
                                    {
                                        item.Date = reader.ReadElementContentAsDateTime();
                                    }
                                    if (reader.ReadToNextSibling("UpdateMode"))
                                    {
                                        item.UpdateMode = reader.ReadElementContentAsString().Trim();
                                    }
                                }
                                else
                                {
                                    // Item elements whose Name is blank after trimming are
                                    // skipped.
                                    if (key != null && !key.Trim().Equals(String.Empty))
                                    {
                                        FileItem item = new FileItem();
                                        item.Name = name;
                                        if (reader.ReadToNextSibling("Date"))
                                        {
                                            item.Date = reader.ReadElementContentAsDateTime();
                                        }
                                        if (reader.ReadToNextSibling("UpdateMode"))
                                        {
                                            item.UpdateMode = reader.ReadElementContentAsString().Trim();
                                        }
                                        // An entry with no matching file on disk is added only
                                        // when its mode is no, in any letter case; other unmatched
                                        // entries are dropped.
                                        if (item.UpdateMode != null && item.UpdateMode.ToLower().Equals("no"))
                                        {
                                            items.Add(key, item);
                                        }
                                    }
                                }
                            }
                            reader.ReadToDescendant("Item");
                        }
                    }

                    reader.Close();
                    fs.Close();
                }
                catch (Exception en)
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    fs.Close();

                    // The message is the resource text followed by the XML file path, and the
                    // parse error is kept as the inner exception.
                    throw new ApplicationException(Resources.ErrorOnReadingFile + updateInfoFile, en);
                }
            }
            // Dictionary enumeration order is not defined, so callers should not rely on the order
            // of the list.
            foreach (FileItem fileItem in items.Values)
            {
                list.Add(fileItem);
            }
            return list;
        }
    }
}
