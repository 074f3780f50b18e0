/*
 * Collects every key below a registry key by recursion, listing each child before its own
 * descendants. The returned keys are left open, and disposing them is up to the caller.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public static class WinRegistryKey
    {
        /// <summary>
        /// Recursive enumeration of subkeys
        /// </summary>
        /// <param name="keyParentArg">Parent registry key</param>
        /// <returns>Return child key enumeration</returns>
        public static IEnumerable<RegistryKey> GetSubKeys(RegistryKey keyParentArg)
        {
            List<RegistryKey> childKeys = new List<RegistryKey>();

            try
            {
                // Errors are swallowed at both levels. An unreadable child is skipped with its
                // subtree, and a failure on the parent, including a null parent, returns what was
                // gathered so far, possibly an empty list.
                if (keyParentArg.SubKeyCount > 0)
                {
                    foreach (string keyStr in keyParentArg.GetSubKeyNames())
                    {
                        try
                        {
                            // OpenSubKey opens read-only and returns null for a key that no longer
                            // exists; such a key is skipped.
                            RegistryKey childKey = keyParentArg.OpenSubKey(keyStr);
                            if (childKey != null)
                            {
                                childKeys.Add(childKey);

                                var descendantKeys = GetSubKeys(childKey);
                                if (descendantKeys != null)
                                {
                                    childKeys.AddRange(descendantKeys);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return childKeys;
        }
    }
}
