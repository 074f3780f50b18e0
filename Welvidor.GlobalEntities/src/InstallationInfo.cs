/*
 * Finds the running program's folder and the plugin data folder, and reads the running
 * executable's bitness from its file header. One lazily created instance is shared by all callers.
 * Every method gets its paths from GetEntryApplicationPath, which tries the entry assembly, then
 * the calling assembly, then a fixed path; in an unmanaged host (no entry assembly) the bitness is
 * read from the process's executable instead.
 */
using System;
using System.IO;
using System.Reflection;

namespace Welvidor.GlobalEntities
{
    public class InstallationInfo
    {
        private static object lockobject = new object();
        private static InstallationInfo INSTANCE = null;
        private string UnitTestExecutingPath = @"D:\Brarania\exe\x64\Brarania.AddinApplication.dll";

        /// <summary>
        /// The inner check stops two threads that both passed the outer null check from each
        /// creating an instance.
        /// </summary>
        public static InstallationInfo GetInstance()
        {
            if (INSTANCE == null)
            {
                lock (lockobject)
                {
                    if (INSTANCE == null)
                    {
                        INSTANCE = new InstallationInfo();
                    }
                }
            }

            return INSTANCE;
        }

        private string GetEntryApplicationPath()
        {
            Assembly appAssembly = Assembly.GetEntryAssembly();
            // The entry assembly is null when a managed assembly is loaded by an unmanaged host,
            // so the calling assembly is tried next.
            if (appAssembly == null)
            {
                appAssembly = Assembly.GetCallingAssembly();
            }
            if (appAssembly != null)
            {
                UriBuilder uri = new UriBuilder(appAssembly.CodeBase);
                return Uri.UnescapeDataString(uri.Path);//로컬 파일 path에서의 공백문자가 %20으로 표기되는 것을 치환해주기 위해.
            }
            return UnitTestExecutingPath;
        }

        public string GetInstallationDirectory()
        {
            return Path.GetDirectoryName(GetEntryApplicationPath());
        }

        public string GetDatabaseFilePath()
        {
            string commonApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string dataFilePath = Path.Combine(commonApplicationDataPath, @"Brarania\Plugin\");
            // The folder is never created here. If it is absent, the installation folder is
            // returned instead, without the trailing backslash.
            if (!Directory.Exists(dataFilePath))
            {
                return GetInstallationDirectory();
            }

            return dataFilePath;            
        }

        /// <summary>
        /// 현재 실행되고 있는 Act5 실행파일이 32bit 인지 64 비트인지 반환한다.
        /// </summary>
        public ushort GetPEArchitecture()
        {
            string filePath = Assembly.GetEntryAssembly() == null ? System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName : GetEntryApplicationPath();

            ushort architecture = 0;
            try
            {
                using (FileStream fStream =
                    new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader binReader = new BinaryReader(fStream))
                    {
                        // After the 2-byte signature the stream sits at byte 2, so skipping 58
                        // reaches byte 60. The 32-bit value there is used as an absolute offset,
                        // and the value finally read lies 24 bytes past that offset.
                        if (binReader.ReadUInt16() == 23117)
                        {
                            fStream.Seek(58, SeekOrigin.Current);
                            fStream.Seek(binReader.ReadUInt32(), SeekOrigin.Begin);
                            if (binReader.ReadUInt32() == 17744)
                            {
                                fStream.Seek(20, SeekOrigin.Current);
                                architecture = binReader.ReadUInt16();
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Any exception, such as a missing or truncated file, or any signature mismatch leaves
            // architecture at 0, so only these two values give a nonzero result.
            if (architecture == 0x10B)
                return 32;
            else if (architecture == 0x20B)
                return 64;

            return 0;
        }
    }    
}
