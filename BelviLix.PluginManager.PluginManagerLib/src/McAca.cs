using Microsoft.Win32;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public static class McAca
    {
        public static string GetVersion()
        {
            string version = string.Empty;
            string registryPath = @"SOFTWARE\Welvidor Oy\BelviLix";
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
