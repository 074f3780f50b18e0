/*
 * Saves the per-file state kept by UpdateCompare as updateinfo.xml in DataDirectory.
 * WriteUpdateInfo replaces any existing file with a UTF-8 document indented by four spaces. Its
 * UpdateInfo root holds one Item per FileItem, with Name, Date and UpdateMode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class UpdateInfoWriter {

        private String dataDirectory;

        public String DataDirectory {
            get { return dataDirectory; }
            set { this.dataDirectory = value; }
        }


        public void WriteUpdateInfo(IList<FileItem> data) {

            // A null or empty DataDirectory writes nothing and raises no error.
            if (this.DataDirectory != null && !this.DataDirectory.Equals(String.Empty)) {

                AccessCheck.CheckAllAccess(DataDirectory);

                //Create file
                String name = this.DataDirectory + "\\updateinfo.xml";
                // The old file is deleted and written again, so items missing from data disappear
                // from the saved state.
                if (File.Exists(name)) {
                    File.Delete(name);
                }
                using (FileStream fs = File.Open(name, FileMode.Create)) {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = System.Text.Encoding.UTF8;
                    settings.Indent = true;
                    settings.IndentChars = "    ";

                    using (XmlWriter writer = XmlWriter.Create(fs, settings)) {

                        //Write file start
                        writer.WriteStartDocument(false);
                        writer.WriteStartElement("UpdateInfo");

                        //Write file infos
                        foreach (FileItem item in data) {
                            writer.WriteStartElement("Item");
                            writer.WriteElementString("Name", item.Name);
                            // Only the date part is stored, as yyyy-MM-dd; the time of day is
                            // dropped.
                            writer.WriteElementString("Date", item.Date.ToString("yyyy-MM-dd"));
                            writer.WriteElementString("UpdateMode", item.UpdateMode);
                            writer.WriteEndElement();
                        }

                        //Write file end
                        writer.WriteEndDocument();
                        writer.Flush();
                        writer.Close();
                    }
                }
            }
        
        }
    }
}
