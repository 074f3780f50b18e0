/*
 * Holds one named update location and the update lists read for it.
 */
using System.Collections.Generic;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class Location
    {
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        //Update service's NAME and URL
        private Dictionary<string, string> listURLs;

        /// <summary>
        /// Keys are list names and values are URL-decoded addresses, filled only for the program
        /// LocationReader was set to.
        /// </summary>
        public Dictionary<string, string> ListURLs
        {
            get { return listURLs; }
            set { listURLs = value; }
        }
    }
}
