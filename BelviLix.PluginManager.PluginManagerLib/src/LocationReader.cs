/*
 * Builds the update locations for one program from an XML document fetched over HTTP. Program must
 * be set before ReadLocations, which takes the document URL from the local-machine registry or a
 * built-in default and replaces any earlier results. ReadLocationsFromUrl walks each Location
 * element. For each one, ReadProgramUpdateLists finds the Program block whose name matches
 * Program, and ReadUpdateLists collects its list-name to URL pairs. GetLocation and GetLocations
 * then query the loaded list.
 */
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
        /// <summary>
        /// Starts empty, so queries made before ReadLocations return null or an empty list.
        /// </summary>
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

            // Cleared first, so a repeated call does not pile up locations from earlier reads.
            locations = new List<Location>();

            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Welvidor Oy\\Plugin Manager");

            string locationUrl = null;
            // The default URL applies both when the key is missing and when the key lacks the
            // value.
            if (key != null)
            {
                locationUrl = (string)key.GetValue("LocationListURL", "http://updates.example/product/updatelocations/updatelocations.xml");

                key.Close();
            }
            if (locationUrl == null)
                locationUrl = "http://updates.example/product/updatelocations/updatelocations.xml";

            ReadLocationsFromUrl(locationUrl);
        }

        /// <summary>
        /// Matches names exactly and case-sensitively; the first match wins, and null means no such
        /// location.
        /// </summary>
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
            // A WebException from OpenRead is wrapped as ApplicationException here; XML errors are
            // wrapped further down.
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
                        // Reading inside a subtree keeps the Name and Program searches from
                        // running into the next Location; a Location without a Name is skipped.
                        var subtree = reader.ReadSubtree();
                        if (subtree.ReadToFollowing("Name"))
                        {
                            var loc = new Location();
                            loc.Name = subtree.ReadElementContentAsString().Trim();
                            loc.ListURLs = ReadProgramUpdateLists(subtree);
                            locations.Add(loc);
                        }
                        subtree.Close();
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

        /// <summary>
        /// Returns the lists of the first Program whose trimmed ProgramName equals Program exactly,
        /// or an empty dictionary when none matches.
        /// </summary>
        private Dictionary<string, string> ReadProgramUpdateLists(XmlReader reader)
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            while (reader.ReadToFollowing("Program"))
            {
                XmlReader subtree = reader.ReadSubtree();
                if (subtree.ReadToDescendant("ProgramName"))
                {
                    string programname = subtree.ReadElementContentAsString().Trim();
                    if (programname.Equals(Program))
                    {
                        list = ReadUpdateLists(subtree);
                        subtree.Close();
                        break;
                    }
                }
                subtree.Close();
            }
            return list;
        }

        /// <summary>
        /// Each List adds one entry from its ListName and the URL sibling that follows it. A List
        /// with no URL sibling adds nothing, and a repeated list name keeps the last URL.
        /// </summary>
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
