using System;
using Microsoft.Win32;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class McRev
    {
        public static string GetVersion(string mcrevVersionYear, string revitVersionYear)
        {
            string version = string.Empty;
            string registryPath = string.Empty;

            int mcrevVersion = Convert.ToInt32(mcrevVersionYear);
            if (mcrevVersion > 2013)
                registryPath = @"SOFTWARE\Welvidor Oy\BelviLix-RS\" + mcrevVersionYear + "_r" + revitVersionYear + @"\";
            else
                registryPath = @"SOFTWARE\Welvidor Oy\BelviLix-RS\" + mcrevVersionYear;

            RegistryKey rk = Registry.LocalMachine;
            RegistryKey rkk = rk.OpenSubKey(registryPath);
            if (rkk != null)
            {
                version = (string) rkk.GetValue("CurrentVersion");
                if (version == null)
                    version = string.Empty;
                rkk.Close();
            }

            return version;
        }
    }
}
