/*
 * Static helpers used by the plugin manager. They copy streams, list the known disciplines, decode
 * %XX escapes in URL text, list files recursively and test whether a file can be opened
 * exclusively. None of them keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class Utility
    {

        /// <summary>
        /// Read data from input and copy it to output. 
        /// 4096 bytes is processed in one block
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        public static void StreamCopy(Stream input, Stream output)
        {
            // Loops until Read returns 0 at the end of the stream. Neither stream is flushed or
            // closed here; UpdateCompare.DownloadUpdate does that itself.
            int count = 0;
            byte[] buffer = new byte[4096];
            while ((count = input.Read(buffer, 0, 4096)) > 0)
            {
                output.Write(buffer, 0, count);
            }
        }
        /// <summary>
        /// Return list of all disciplines that are usable with 
        /// BelviLix products
        /// </summary>
        /// <returns></returns>
        public static IList<String> AllDisciplines()
        {
            // A new list is built on every call, so callers may change it freely.
            List<String> disc = new List<String>();
            disc.Add(Constants.Discipline.Ventilation);
            disc.Add(Constants.Discipline.HeatingAndPiping);
            disc.Add(Constants.Discipline.Sprinklers);
            disc.Add(Constants.Discipline.Sewerage);
            disc.Add(Constants.Discipline.Electrical);
            disc.Add(Constants.Discipline.TeleData);
            disc.Add(Constants.Discipline.BuildingAutomation);
            disc.Add(Constants.Discipline.Room);
            disc.Add(Constants.Discipline.SystemDesigner);
            disc.Add(Constants.Discipline.CircuitDesigner);
            return disc;
        }

        /// <summary>
        /// Walks the text once, copying ordinary characters and replacing a '%' and the two hex
        /// digits after it with the character of that value. A '%' without valid hex digits is kept
        /// as is. Example: in "a%41b", '4' and '1' give 4*16+1 = 65, so 'A' overwrites the '%' just
        /// stored, the index skips both digits, and the result is "aAb". The output never grows, so
        /// a buffer of the input's length is enough, and a null url throws.
        /// </summary>
        public static String HttpUrlDecode(String url)
        {
            int conv = 0;
            int indx = 0;
            char[] urlArray = url.ToCharArray();
            char[] resultArray = new char[url.Length];
            while (indx < url.Length)
            {
                if (urlArray[indx] == '%')
                {
                    resultArray[conv++] = '%';
                    if (indx + 2 < url.Length)
                    {
                        char ch1 = urlArray[indx + 1];
                        char ch2 = urlArray[indx + 2];
                        int v1 = Utility.HexCharToInt32(ch1);
                        int v2 = Utility.HexCharToInt32(ch2);
                        // Multiplying 0 by 16 would give 0 anyway; the test keeps -1, meaning not
                        // a hex digit, negative so the check below rejects it.
                        if (v1 > 0)
                        {
                            v1 = v1 * 16;
                        }
                        if ((v1 >= 0) && (v2 >= 0))
                        {
                            v1 = v1 + v2;
                            resultArray[conv - 1] = (char)v1;
                            indx = indx + 2;
                        }
                    }
                }
                else
                {
                    resultArray[conv++] = urlArray[indx];
                }
                indx++;
            }
            return new String(resultArray, 0, conv);
        }

        /// <summary>
        /// Return array of file names that were found in directory.
        /// Note! Check that files are not in use before accessing them!
        /// </summary>
        /// <param name="path"></param>
        /// <param name="searchPattern"></param>
        /// <returns></returns>
        public static String[] GetFiles(String path, String searchPattern)
        {
            // Includes all subdirectories; the returned paths begin with the given path.
            return Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);
        }

        /// <summary>
        /// Check if file is locked or in use
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static Boolean IsFileLocked(FileInfo file)
        {
            // Tries to open the file for reading with no sharing. Any IOException counts as
            // locked, including a missing file, since FileNotFoundException is an IOException.
            // Other exceptions, such as missing permission, reach the caller.
            FileStream stream = null;
            try
            {
                stream = file.Open(
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Returns 0-15 for '0'-'9', 'a'-'f' and 'A'-'F' (the numeric ranges are their character
        /// codes) and -1 for anything else.
        /// </summary>
        private static int HexCharToInt32(char hex)
        {
            int ret = -1;
            int v = hex;
            if (v >= 48 && v <= 57)
                ret = v - 48;
            if (v >= 97 && v <= 102)
                ret = (v - 97) + 10;
            if (v >= 65 && v <= 70)
                ret = (v - 65) + 10;
            return ret;
        }
    }
}
