/*
 * Downloads an install pack's file into a directory, picking a name that does not clash unless
 * overwriting is requested. It streams the file in chunks while reporting progress, then checks
 * the size that was written. Download never throws: failures end up in LastError with a false
 * return, and FilePath holds the chosen target path for the caller to use afterwards.
 */
using BelviLix.PluginManager.PluginManagerLib.Properties;
using System;
using System.IO;
using System.Net;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class Downloader
    {
        private long fileSize;

        private string _lastError;
        public string LastError { get { return _lastError; } set { _lastError = value; } }

        private IDownloadProgressListener _progressListener;
        public IDownloadProgressListener ProgressListener { get { return _progressListener; } set { _progressListener = value; } }

        private string _filePath;
        public string FilePath { get { return _filePath; } set { _filePath = value; } }

        /// <summary>
        /// Returns true only when the saved file is non-empty and either pack.FileSize is zero
        /// (size unknown) or equals the saved length. Any exception, including a failed permission
        /// demand, is caught into LastError.
        /// </summary>
        public bool Download(InstallPack pack, string path, bool overWrite = false)
        {
            bool retVal = false;

            using (WebClient webClient = new WebClient())
            {
                try
                {
                    AccessCheck.CheckWriteAccess(path);

                    webClient.Headers.Add(Commons.UserAgent, Commons.UserAgentValue);

                    string fileName = Path.GetFileNameWithoutExtension(pack.FileName);
                    string extension = Path.GetExtension(pack.FileName);
                    string filePath = path + "\\" + fileName + extension;

                    // Without overwrite, existing names get a counter: if setup.msi exists the
                    // result is setup (2).msi, then setup (3).msi, and so on.
                    if (!overWrite)
                    {
                        int counter = 2;
                        while (File.Exists(filePath))
                        {
                            filePath = path + "\\" + fileName + " (" + counter + ")" + extension;
                            counter++;
                        }
                    }
                    // Set before the transfer starts, so FilePath also names the partial file when
                    // the download fails.
                    FilePath = filePath;

                    // FileMode.Create truncates an existing file, which matters when overWrite is
                    // true.
                    using (Stream source = webClient.OpenRead(pack.URL))
                    using (FileStream target = File.Open(filePath, FileMode.Create))
                    {
                        fileSize = pack.FileSize;

                        StreamCopy(source, target);
                        source.Close();
                        target.Flush();
                        target.Close();
                    }

                    FileInfo fileInfo = new FileInfo(filePath);

                    if (fileInfo.Length != 0 && (pack.FileSize == 0 || fileInfo.Length == pack.FileSize))
                    {
                        retVal = true;
                    }
                    else
                    {
                        if (fileInfo.Length != 0)
                        {
                            LastError = Resources.FileSizeNotMatch;
                        }
                        else
                        {
                            LastError = Resources.DownloadedFileSizeZero;
                        }
                    }
                }
                catch (Exception e)
                {
                    LastError = e.Message;
                }
            }
            return retVal;

        }

        /// <summary>
        /// Copies in 4096-byte chunks and passes the running byte total, not the chunk size, to the
        /// listener after each write.
        /// </summary>
        private void StreamCopy(Stream input, Stream output)
        {
            long totalReadBytes = 0;

            int read = 0;
            byte[] buffer = new byte[4096];

            while ((read = input.Read(buffer, 0, 4096)) > 0)
            {
                output.Write(buffer, 0, read);
                totalReadBytes += read;

                if (ProgressListener != null)
                {
                    ProgressListener.CurrentProgressStatus(totalReadBytes);
                }
            }
        }
    }
}
