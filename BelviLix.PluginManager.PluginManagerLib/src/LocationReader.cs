using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Net;
using Microsoft.Win32;
using BelviLix.PluginManager.PluginManagerLib;
using BelviLix.PluginManager.PluginManagerLib.Properties;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class LocationReader
    {
        private IList<Location> locations = new List<Location>();

        private string program;

        public string Program
        {
            get { return program; }
            set { program = value; }
        }

        public void ReadLocations()
        {
            if (Program == null)
                throw new ApplicationException(Resources.ProgramNameNotInitialized);

            locations = new List<Location>();

            RegistryKey rk = Registry.LocalMachine;
            RegistryKey rkk;

            rkk = rk.OpenSubKey("SOFTWARE\\Welvidor Oy\\Plugin Manager");

            string locationUrl = null;
            if (rkk != null)
            {
                locationUrl = (string)rkk.GetValue("LocationListURL", "http://updates.example/product/updatelocations/updatelocations.xml");

                rkk.Close();
            }
            if (locationUrl == null)
                locationUrl = "http://updates.example/product/updatelocations/updatelocations.xml";

            ReadLocationsFromUrl(locationUrl);
        }

        public Location GetLocation(string name)
        {
            foreach (Location loc in locations)
            {
                if (loc.Name.Equals(name))
                    return loc;
            }
            return null;
        }

        public List<string> GetLocations()
        {
            List<string> list = new List<string>();

            foreach (Location loc in locations)
            {
                list.Add(loc.Name);
            }
            return list;
        }

        private void ReadLocationsFromUrl(string url)
        {
            var client = new WebClient();
            client.Headers.Add("User-Agent", "McCheckForUpdates/2013.11");

            Stream st = null;
            try
            {
                st = client.OpenRead(url);
            }
            catch (WebException e)
            {
                throw new ApplicationException(Resources.CouldNotConnectToServer, e);
            }

            XmlReader reader = XmlReader.Create(st);
            try
            {
                if (reader.ReadToFollowing("Locations"))
                {
                    while (reader.ReadToFollowing("Location"))
                    {
                        var sub1 = reader.ReadSubtree();
                        if (sub1.ReadToFollowing("Name"))
                        {
                            var loc = new Location();
                            loc.Name = sub1.ReadElementContentAsString().Trim();
                            loc.ListURLs = ReadProgramUpdateLists(sub1);
                            locations.Add(loc);
                        }
                        sub1.Close();
                    }
                }
                reader.Close();
                st.Close();
            }
            catch (XmlException ex)
            {
                reader.Close();
                st.Close();
                throw new ApplicationException(Resources.CanNotGetRequiredDataFromServer, ex);
            }
        }

        private Dictionary<string, string> ReadProgramUpdateLists(XmlReader reader)
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            while (reader.ReadToFollowing("Program"))
            {
                XmlReader sub1 = reader.ReadSubtree();
                if (sub1.ReadToDescendant("ProgramName"))
                {
                    string programname = sub1.ReadElementContentAsString().Trim();
                    if (programname.Equals(Program))
                    {
                        list = ReadUpdateLists(sub1);
                        sub1.Close();
                        break;
                    }
                }
                sub1.Close();
            }
            return list;
        }

        private Dictionary<string, string> ReadUpdateLists(XmlReader reader)
        {
            var list = new Dictionary<string, string>();
            string listname = null;
            string url = null;

            while (reader.ReadToFollowing("List"))
            {
                if (reader.ReadToFollowing("ListName"))
                {
                    listname = reader.ReadElementContentAsString().Trim();
                    if (reader.ReadToNextSibling("URL"))
                    {
                        url = reader.ReadElementContentAsString().Trim();
                        list[listname] = Utility.HttpUrlDecode(url);
                    }
                }
            }

            return list;
        }
    }
}
