/* Stand-in for the updater program PluginUpdater.exe that Updater.Check starts from the add-in's folder.
 * Usage: PluginUpdater.exe <platform> "<plugin name>" <plugin GUID>
 * Through the plug-in manager library it reads the update locations (the registry value LocationListURL),
 * checks each location's plug-in list against the platform and the installed BelviLix version, and when an
 * updated pack replaces the given GUID it downloads that pack to the temp folder and exits with 1. With no
 * such pack it exits 0; a failure is printed and exits with -1.
 */
using System;
using System.IO;
using BelviLix.PluginManager.PluginManagerLib;
using BelviLix.PluginManager.PluginManagerLib.Constants;

namespace PluginUpdater
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: PluginUpdater.exe <platform> \"<plugin name>\" <plugin GUID>");
                return -1;
            }
            string platform = args[0];
            string guid = args[2].Trim().ToUpper();
            if (guid.Length == 36)
            {
                guid = "{" + guid + "}";
            }
            try
            {
                LocationReader locations = new LocationReader();
                locations.Program = platform;
                locations.ReadLocations();

                InstallPackCompare compare = new InstallPackCompare();
                compare.SelectedProgram = platform;
                compare.SelectedProgramVersion = platform == ProgramName.BelviLixForRevit
                    ? McRev.GetVersion(Commons.LastSupportedYear, Commons.LastSupportedYear) : McAca.GetVersion();
                compare.Disciplines = Utility.AllDisciplines();
                foreach (string name in locations.GetLocations())
                {
                    compare.Location = locations.GetLocation(name);
                    if (!compare.Location.ListURLs.ContainsKey("plugins"))
                    {
                        continue;
                    }
                    compare.CheckPlugins();
                    foreach (InstallPack pack in compare.UpdatedPlugins)
                    {
                        if (pack.Replaces.Contains(guid))
                        {
                            Downloader downloader = new Downloader();
                            if (!downloader.Download(pack, Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar)))
                            {
                                Console.Error.WriteLine(downloader.LastError);
                                return -1;
                            }
                            Console.WriteLine("Update for {0}: {1} {2} replaces {3}, downloaded to {4}",
                                args[1], pack.PluginName, pack.Version, guid, downloader.FilePath);
                            return 1;
                        }
                    }
                }
                Console.WriteLine("No update for {0} {1}", args[1], guid);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return -1;
            }
        }
    }
}
