/*
 * Downloads an XML list of install packs from a URL and returns them with their fields normalized.
 * ReadPluginUpdates opens the stream, deserializes it as an InstallPackArray, then passes each
 * pack through PluginUpdateConversion. That conversion trims and URL-decodes the three link fields
 * and reshapes Id and Replaces into a braced 38-character form. The stream is closed on both the
 * failure and the success path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using BelviLix.PluginManager.PluginManagerLib;
using BelviLix.PluginManager.PluginManagerLib.Properties;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class InstallPackReader
    {
        public static IList<InstallPack> ReadPluginUpdates(string url)
        {
            IList<InstallPack> plugins = new List<InstallPack>();
            using (WebClient client = new WebClient())
            {
                client.Headers.Add("User-Agent", "McCheckForUpdates/2013.11");

                XmlSerializer ser = new XmlSerializer(typeof(InstallPackArray), string.Empty);
                Stream st = client.OpenRead(url);

                InstallPackArray productsArray = null;

                // A failed deserialization is rethrown as ApplicationException with the
                // server-data message; exceptions from OpenRead itself are not wrapped here.
                try
                {
                    productsArray = (InstallPackArray)ser.Deserialize(st);
                }
                catch (Exception ex)
                {
                    st.Close();
                    throw new ApplicationException(Resources.CanNotGetRequiredDataFromServer, ex);
                }

                try
                {
                    foreach (InstallPack plugin in productsArray.products)
                        plugins.Add(PluginUpdateConversion(plugin));
                }
                finally
                {
                    st.Close();
                }
            }

            return plugins;
        }

        /// <summary>
        /// Mutates and returns the same instance; link fields that are null stay null.
        /// </summary>
        private static InstallPack PluginUpdateConversion(InstallPack plugin)
        {
            string url = plugin.URL;
            if (url != null)
                plugin.URL = Utility.HttpUrlDecode(url.Trim());

            string documentUrl = plugin.DocumentURL;
            if (documentUrl != null)
                plugin.DocumentURL = Utility.HttpUrlDecode(documentUrl.Trim());

            string logoUrl = plugin.LogoURL;
            if (logoUrl != null)
                plugin.LogoURL = Utility.HttpUrlDecode(logoUrl.Trim());

            // Id is trimmed, "null" in any letter case becomes null, and any other value is
            // uppercased; a 36-character value is wrapped in braces to make 38. Any result that is
            // not exactly 38 characters, such as a 37-character value left unbraced, clears Id.
            string prodId = plugin.Id != null ? plugin.Id.Trim() : null;
            if (prodId != null)
            {
                if (prodId.ToLower().Equals("null"))
                {
                    prodId = null;
                }
                else
                {
                    prodId = prodId.ToUpper().Trim();
                    if (prodId.Length == 36)
                        prodId = "{" + prodId + "}";
                }
            }

            if (prodId != null && prodId.Length == 38)
                plugin.Id = prodId;
            else
                plugin.Id = null;

            // Replaces entries get the same uppercasing and bracing, but an entry that does not
            // end up 38 characters long is dropped rather than stored as null.
            var replaceIds = new List<string>();
            foreach (var id in plugin.Replaces)
            {
                prodId = id.ToUpper().Trim();
                if (prodId.Length == 36)
                    prodId = "{" + prodId + "}";

                if (prodId.Length == 38)
                    replaceIds.Add(prodId);
            }

            plugin.Replaces = replaceIds;

            return plugin;
        }
    }
}
