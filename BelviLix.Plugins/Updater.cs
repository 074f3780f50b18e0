/*
 * Runs an external update-checking program at most once per instance for a plug-in, identified by
 * platform, plug-in name and a GUID read from the local-machine registry. The constructor looks up
 * the GUID once, in one of two registry layouts chosen by the revit flag. Check then validates
 * every input, starts the program and blocks until it exits.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace BelviLix.Plugins
{
    public class Updater
    {
        /// <summary>
        /// Set only after the program has actually run, so an early return from Check leaves it
        /// false and a later call tries again.
        /// </summary>
        bool updatesChecked = false;
        string platform;
        string pluginName;
        string pluginGuid;
        string executable;
        
        /// <summary>
        /// The GUID lookup happens only here; a missing key or value leaves it empty or null, and
        /// Check later reports that as -3.
        /// </summary>
        public Updater(string executable, string platform, string pluginName, string pluginsRegistrySubKey, bool revit = false)
        {
            this.executable = executable;
            this.platform = platform;
            this.pluginName = pluginName;
            if (revit)
            {
                pluginGuid = GetPluginGuidForRevit(pluginsRegistrySubKey);
            }
            else
            {
                pluginGuid = GetPluginGuid(pluginsRegistrySubKey);
            }
        }
        
        /// <summary>
        /// Returns 0 when the program has already run and -1 to -4 for a missing platform, name,
        /// GUID or executable. Otherwise it returns the program's own exit code, so an exit code of
        /// 0 can't be told apart from the already-checked result.
        /// </summary>
        public int Check()
        {
            if (updatesChecked)
            {
                return 0;
            }
            if (string.IsNullOrEmpty(platform))
            {
                return -1;
            }
            if (string.IsNullOrEmpty(pluginName))
            {
                return -2;
            }
            if (string.IsNullOrEmpty(pluginGuid))
            {
                return -3;
            }

            if (!File.Exists(executable))
            {
                return -4;
            }

            // Arguments are the platform, the quoted plug-in name (so a name with spaces stays one
            // argument) and the GUID. WaitForExit blocks the calling thread until the checker
            // finishes.
            using (Process updaterProcess = Process.Start(executable, platform + " \"" + pluginName + "\" " + pluginGuid))
            {
                updaterProcess.WaitForExit();
                updatesChecked = true;
                return updaterProcess.ExitCode;
            }
        }

        private string GetPluginGuid(string pluginsRegistrySubKey)
        {
            // A missing subkey returns an empty string rather than throwing, and a missing value
            // returns null; Check treats both as no GUID.
            using (RegistryKey pluginRegistrySubKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Brarania\\" + pluginsRegistrySubKey))
            {
                if (pluginRegistrySubKey != null)
                {
                    return (string)pluginRegistrySubKey.GetValue("CurrentGuid");
                }
            }
            return string.Empty;
        }

        private string GetPluginGuidForRevit(string pluginsRegistrySubKey)
        {
            // Both the fixed platform key and the plug-in subkey beneath it must exist; a miss at
            // either level returns an empty string.
            string RVTplatformRegistryKeyName = "Software\\Welvidor Oy\\Plugins\\ForRevit";
            using (RegistryKey platformRegistrySubKey = Registry.LocalMachine.OpenSubKey(RVTplatformRegistryKeyName))
            {
                if (platformRegistrySubKey != null)
                {
                    using (RegistryKey pluginRegistrySubKey = platformRegistrySubKey.OpenSubKey(pluginsRegistrySubKey))
                    {
                        if (pluginRegistrySubKey != null)
                        {
                            return (string)pluginRegistrySubKey.GetValue("CurrentGuid");
                        }
                    }
                }
            }
            return string.Empty;
        }
    }
}
