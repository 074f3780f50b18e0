/*
 * Shared constants: the User-Agent header name and value, a registry key and value name for the
 * location list URL with its default, and a process bitness check.
 */
using System;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public static class Commons
    {
        public const string LastSupportedYear = "2020";
        public const string UserAgent = "User-Agent";
        public const string UserAgentValue = "McCheckForUpdates/2013.11";

        public const string CheckForUpdatesRegKey = @"SOFTWARE\Welvidor Oy\Plugin Manager";
        public const string LocationListURLRegValue = "LocationListURL";
        public const string LocationListURLDefault = "http://www.welvidor.fi/product/updatelocations/updatelocations.xml";

        /// <summary>
        /// IntPtr is 8 bytes only in a 64-bit process.
        /// </summary>
        public static bool Is64BitProcess { get { return IntPtr.Size == 8; } }
    }
}
