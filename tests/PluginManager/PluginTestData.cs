/*
 * Helpers of the plug-in manager and Updater tests: a temp folder that update lists and packs are
 * written to (served by file URLs), XML built from elements, and local-machine registry keys that are
 * removed again on Dispose. Tests that use the registry share one collection and never run in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Brarania.Tests.PluginManager
{
    /// <summary>
    /// The collection definition serves the classes tagged "Plugin registry", which create and
    /// delete the same local-machine keys. The Xml helpers build documents by plain string
    /// concatenation. TempDir gives each instance its own uniquely named folder. RegScope notes at
    /// construction the first level of its path that did not yet exist, so Dispose can undo only
    /// what it added.
    /// </summary>
    [CollectionDefinition("Plugin registry", DisableParallelization = true)]
    public class PluginRegistryCollection
    {
    }

    internal static class Xml
    {
        public const string PluginManagerKey = @"SOFTWARE\Welvidor Oy\Plugin Manager";
        public const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// This is the Uninstall path of the 32-bit registry view on 64-bit Windows. Check
        /// registers one product here and one under UninstallKey.
        /// </summary>
        public const string Wow64UninstallKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        public static string E(string tag, params string[] content)
        {
            // Content is joined verbatim, so nested calls pass child elements as strings: E("a",
            // E("b", "x")) gives "<a><b>x</b>\n</a>\n". Text is not escaped.
            return "<" + tag + ">" + string.Concat(content) + "</" + tag + ">\n";
        }

        public static string Strings(string tag, params string[] items)
        {
            return E(tag, Array.ConvertAll(items, i => E("string", i)));
        }

        public static string Program(string name, string min, string max = null)
        {
            // Leaving max null omits ProgramMaxVersion, which gives an open upper bound.
            return E("ProgramVersion", E("ProgramName", name), E("ProgramMinVersion", min), max == null ? "" : E("ProgramMaxVersion", max));
        }

        /// <summary>An update-location list with one location whose program has the given (list name, URL) pairs.</summary>
        public static string Locations(string program, params string[] listNameUrl)
        {
            string lists = "";
            // The arguments are read as name, URL pairs, so their count must be even.
            for (int i = 0; i < listNameUrl.Length; i += 2)
            {
                lists += E("List", E("ListName", listNameUrl[i]), E("URL", listNameUrl[i + 1]));
            }
            return E("Locations", E("Location", E("Name", "Local"), E("Program", E("ProgramName", program), lists)));
        }

        public static string Pack(string id, string name, string cpu, params string[] more)
        {
            return E("InstallPack", E("Id", id), E("PluginName", name), E("CpuArchitecture", cpu), string.Concat(more));
        }
    }

    internal sealed class TempDir : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so separate instances get separate
        /// folders.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "brarania-tests-" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name, string text)
        {
            string path = System.IO.Path.Combine(Path, name);
            // Any existing file of that name is overwritten, and the full path is returned.
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        public string Url(string name, string text)
        {
            return new Uri(File(name, text)).AbsoluteUri;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }

    /// <summary>A local-machine key; Dispose deletes the highest key it created, or else the values it set.</summary>
    internal sealed class RegScope : IDisposable
    {
        readonly string path;
        /// <summary>
        /// This is null when the whole path already existed. Nested scopes see an outer scope's
        /// keys as already existing, so disposing in reverse order removes each layer in turn.
        /// </summary>
        readonly string created;
        readonly List<string> values = new List<string>();

        public RegScope(string path)
        {
            this.path = path;
            string[] parts = path.Split('\\');
            // The path is checked one level at a time, stopping at the first missing one: for
            // A\B\C with only A present, created becomes A\B.
            for (int i = 1; i <= parts.Length && created == null; i++)
            {
                string part = string.Join("\\", parts, 0, i);
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(part))
                {
                    if (key == null)
                    {
                        created = part;
                    }
                }
            }
            // CreateSubKey makes every missing level in one call.
            Registry.LocalMachine.CreateSubKey(path).Close();
        }

        public RegScope Set(string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue(name, value);
                key.Flush();
            }
            // Only the name is kept, so Dispose deletes the value rather than restoring any
            // earlier one.
            values.Add(name);
            return this;
        }

        public void Dispose()
        {
            if (created != null)
            {
                // Deleting the highest created key removes its values and subkeys too. Passing
                // false avoids an error if it is already gone.
                Registry.LocalMachine.DeleteSubKeyTree(created, false);
                return;
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path, true))
            {
                values.ForEach(v => key.DeleteValue(v, false));
                key.Flush();
            }
        }
    }
}
