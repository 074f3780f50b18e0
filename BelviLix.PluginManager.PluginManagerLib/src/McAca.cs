/*
 * Reads the CurrentVersion value from a fixed local-machine registry key. It returns an empty
 * string when either the key or the value is absent.
 */
using Microsoft.Win32;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public static class McAca
    {
        public static string GetVersion()
        {
            string version = string.Empty;
            string registryPath = @"SOFTWARE\Welvidor Oy\BelviLix";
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
