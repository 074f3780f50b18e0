/*
 * Reads a CurrentVersion string from a per-version local-machine registry key. It returns an empty
 * string when the key or the value is missing.
 */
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

            // Years after 2013 use a subkey that joins both years, so "2014" and "2015" give
            // "2014_r2015\". Years of 2013 and earlier use the first year alone, and a non-numeric
            // year throws FormatException.
            int mcrevVersion = Convert.ToInt32(mcrevVersionYear);
            if (mcrevVersion > 2013)
                registryPath = @"SOFTWARE\Welvidor Oy\BelviLix-RS\" + mcrevVersionYear + "_r" + revitVersionYear + @"\";
            else
                registryPath = @"SOFTWARE\Welvidor Oy\BelviLix-RS\" + mcrevVersionYear;

            RegistryKey key = Registry.LocalMachine.OpenSubKey(registryPath);
            if (key != null)
            {
                version = (string) key.GetValue("CurrentVersion");
                if (version == null)
                    version = string.Empty;
                key.Close();
            }

            return version;
        }
    }
}
