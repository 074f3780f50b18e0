/*
 * Fetches an XML product list over HTTP and deserializes it. Each entry is returned with its
 * download, document and logo URLs trimmed and passed through Utility.HttpUrlDecode. Connection
 * failures and parse failures are reported as ApplicationException, each with its own resource
 * message.
 */
using BelviLix.PluginManager.PluginManagerLib.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class FileUpdateReader
    {
        public static List<FileUpdate> ReadFileUpdates(string url)
        {
            List<FileUpdate> products = new List<FileUpdate>();

            // Sends the shared User-Agent value with the request.
            using (WebClient webClient = new WebClient())
            {
                webClient.Headers.Add(Commons.UserAgent, Commons.UserAgentValue);

                XmlSerializer productArraySerializer = new XmlSerializer(typeof(ProductArray), String.Empty);

                Stream stream = null;
                try
                {
                    // Only a WebException from opening the stream is translated here; other errors
                    // pass through unchanged.
                    stream = webClient.OpenRead(url);
                }
                catch (WebException e)
                {
                    // Usually because internet connection is not available
                    throw new ApplicationException(Resources.CouldNotConnectToServer, e);
                }

                XmlReader reader = XmlReader.Create(stream);

                try
                {
                    ProductArray productArray = (ProductArray)productArraySerializer.Deserialize(reader);
                    // A list with no products yields an empty result rather than an error.
                    if (productArray.products != null)
                    {
                        foreach (FileUpdate item in productArray.products)
                        {
                            products.Add(FileUpdateUrlConversion(item));
                        }
                    }
                    stream.Close();
                    reader.Close();
                }
                catch (Exception en)
                {
                    stream.Close();
                    reader.Close();

                    throw new ApplicationException(Resources.CanNotGetRequiredDataFromServer, en);
                }
            }
            return products;
        }

        /// <summary>
        /// Convert URL to better format for downloading.
        /// </summary>
        private static FileUpdate FileUpdateUrlConversion(FileUpdate fileUpdate)
        {
            // Modifies the passed object in place and returns that same instance; null URLs are
            // left null.
            string url = fileUpdate.URL;
            if (url != null)
            {
                fileUpdate.URL = Utility.HttpUrlDecode(url.Trim());
            }
            string docURL = fileUpdate.DocumentURL;
            if (docURL != null)
            {
                fileUpdate.DocumentURL = Utility.HttpUrlDecode(docURL.Trim());
            }
            string logoURL = fileUpdate.LogoURL;
            if (logoURL != null)
            {
                fileUpdate.LogoURL = Utility.HttpUrlDecode(logoURL.Trim());
            }
            return fileUpdate;
        }
    }
}
