/*
 * Sorts a remote list of install packs for the host program into new installs, upgrades and
 * already installed packs. CheckPlugins and CheckLocalizations read the list from the Location URL
 * keyed plugins or localizations. They collect installed product GUIDs from the registry Uninstall
 * keys, then filter each pack by CPU and host version compatibility and by the user's disciplines.
 * Results replace AvailablePlugins and UpdatedPlugins, and for plugins only, InstalledPlugins.
 * Location must be set before calling; without SelectedProgramVersion, every pack that lists host
 * programs is rejected.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

using BelviLix.PluginManager.PluginManagerLib.Constants;

namespace BelviLix.PluginManager.PluginManagerLib
{
    public class InstallPackCompare
    {
        /// <summary>
        /// Null or empty means either of the two known host program codes is accepted.
        /// </summary>
        private string _selectedProgram;
        public string SelectedProgram { get { return _selectedProgram; } set { _selectedProgram = value; } }

        /// <summary>
        /// Expected as a year such as 2012 or as year.minor such as 2011.05; parsed in
        /// VersionMatch.
        /// </summary>
        private string _selectedProgramVersion;
        public string SelectedProgramVersion { get { return _selectedProgramVersion; } set { _selectedProgramVersion = value; } }

        private Location _location;
        public Location Location { get { return _location; } set { _location = value; } }

        private IList<string> _disciplines;
        public IList<string> Disciplines { get { return _disciplines; } set { _disciplines = value; } }

        private IList<InstallPack> _availablePlugins;
        public IList<InstallPack> AvailablePlugins { get { return _availablePlugins; } set { _availablePlugins = value; } }

        private IList<InstallPack> _updatedPlugins;
        public IList<InstallPack> UpdatedPlugins { get { return _updatedPlugins; } set { _updatedPlugins = value; } }

        private IList<InstallPack> _installedPlugins;
        public IList<InstallPack> InstalledPlugins { get { return _installedPlugins; } set { _installedPlugins = value; } }

        /// <summary>
        /// Pack Ids are compared with Contains against upper-cased registry names, so only an
        /// upper-case braced Id is recognised as installed. A pack that is not installed goes to
        /// UpdatedPlugins when one of its Replaces GUIDs is installed, otherwise to
        /// AvailablePlugins; an installed pack goes to InstalledPlugins. Packs with a null Id, or
        /// failing the compatibility or discipline checks, are dropped.
        /// </summary>
        public void CheckPlugins()
        {
            AvailablePlugins = new List<InstallPack>();
            UpdatedPlugins = new List<InstallPack>();
            InstalledPlugins = new List<InstallPack>();

            string pluginUrl = this.Location.ListURLs["plugins"];
            IList<InstallPack> plugins = InstallPackReader.ReadPluginUpdates(pluginUrl);
            // The installed GUID list is read once per call and shared by all packs.
            IList<string> installed = ReadInstalled();

            foreach (InstallPack plugin in plugins)
            {
                if (plugin.Id != null)
                {
                    if (!installed.Contains(plugin.Id))
                    {
                        if (CheckCompatibility(plugin) && DisciplineMatch(plugin.Disciplines))
                        {
                            // plugins install that is replacing another plugins are all touching upgrades now
                            if (plugin.Replaces == null || plugin.Replaces.Count == 0)
                            {
                                AvailablePlugins.Add(plugin);
                            }
                            else
                            {
                                // check if requirements for install is met.
                                string replaces = CheckReplacements(installed, plugin);
                                if (replaces != string.Empty)
                                {
                                    plugin.PreviousInstallGuid = replaces;
                                    UpdatedPlugins.Add(plugin);
                                }
                                else
                                {
                                    AvailablePlugins.Add(plugin);
                                }
                            }
                        }
                    }
                    else if (installed.Contains(plugin.Id))
                    {
                        // Installed packs are listed only when they still pass the compatibility
                        // and discipline checks.
                        if (CheckCompatibility(plugin) && DisciplineMatch(plugin.Disciplines))
                        {
                            InstalledPlugins.Add(plugin);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same sorting as CheckPlugins, but with CheckLocaleCompatibility, which has no CPU test.
        /// Installed packs are not listed, and InstalledPlugins is left as it was.
        /// </summary>
        public void CheckLocalizations()
        {
            AvailablePlugins = new List<InstallPack>();
            UpdatedPlugins = new List<InstallPack>();

            string pluginUrl = this.Location.ListURLs["localizations"];

            IList<InstallPack> localizations = InstallPackReader.ReadPluginUpdates(pluginUrl);
            IList<string> installed = ReadInstalled();

            foreach (InstallPack localization in localizations)
            {
                if (localization.Id != null)
                {
                    if (!installed.Contains(localization.Id))
                    {
                        if (CheckLocaleCompatibility(localization) && DisciplineMatch(localization.Disciplines))
                        {
                            // plugins install that is replacing another plugins are all touching upgrades now
                            if (localization.Replaces == null || localization.Replaces.Count == 0)
                            {
                                AvailablePlugins.Add(localization);
                            }
                            else
                            {
                                // check if requirements for install is met.
                                string replaces = CheckReplacements(installed, localization);
                                if (replaces != string.Empty)
                                {
                                    localization.PreviousInstallGuid = replaces;
                                    UpdatedPlugins.Add(localization);
                                }
                                else
                                {
                                    AvailablePlugins.Add(localization);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects braced GUID subkey names from the Uninstall key, and in a 64-bit process also
        /// from the Wow6432Node Uninstall key. A GUID present in both appears twice, which Contains
        /// tolerates.
        /// </summary>
        IList<string> ReadInstalled()
        {
            List<string> result = new List<string>();

            string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            result.AddRange(GetGuidSubKeyList(key));

            // this is only for 64-bit OSs
            if (Commons.Is64BitProcess)
            {
                key = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
                result.AddRange(GetGuidSubKeyList(key));
            }
            return result;
        }

        /// <summary>
        /// CPU rule: a 64-bit process accepts packs marked 64-bit, marked All, or unmarked; a
        /// 32-bit process accepts only 32-bit or All, so an unmarked pack is rejected there.
        /// Version rule: a pack without Programs passes; otherwise it passes if any entry for a
        /// relevant host program satisfies VersionMatch. Both rules must hold.
        /// </summary>
        bool CheckCompatibility(InstallPack plugin)
        {
            bool cpuCompatible = false;
            bool versionCompatible = false;

            if (Commons.Is64BitProcess)
            {
                if (plugin.CpuArchitecture == null || plugin.CpuArchitecture.Equals(string.Empty))
                {
                    cpuCompatible = true;
                }
                else if (plugin.CpuArchitecture.Equals("64-bit"))
                {
                    cpuCompatible = true;
                }
                else if (plugin.CpuArchitecture.Equals("All"))
                {
                    cpuCompatible = true;
                }
            }
            else
            {
                if ("32-bit".Equals(plugin.CpuArchitecture))
                {
                    cpuCompatible = true;
                }
                if ("All".Equals(plugin.CpuArchitecture))
                {
                    cpuCompatible = true;
                }
            }

            if (plugin.Programs.Count > 0)
            {
                foreach (ProgramVersion programVersion in plugin.Programs)
                {
                    bool programIsKnown = false;
                    // With no selected program, entries for either known host code are considered;
                    // entries for other codes are ignored and cannot make the pack compatible.
                    if (SelectedProgram == null || SelectedProgram.Equals(string.Empty))
                    {
                        if (programVersion.ProgramName.Equals(ProgramName.BelviLixForAutoCAD) || programVersion.ProgramName.Equals(ProgramName.BelviLixForRevit))
                        {
                            programIsKnown = true;
                        }
                    }
                    else if (SelectedProgram.Equals(programVersion.ProgramName))
                    {
                        programIsKnown = true;
                    }
                    if (programIsKnown)
                    {
                        versionCompatible |= VersionMatch(programVersion);
                    }
                }
            }
            else
            {
                versionCompatible = true;
            }
            return versionCompatible && cpuCompatible;
        }

        /// <summary>
        /// Same host and version rule as CheckCompatibility, without any CPU architecture test.
        /// </summary>
        bool CheckLocaleCompatibility(InstallPack localization)
        {
            bool retVal = false;

            if (localization.Programs.Count > 0)
            {
                foreach (ProgramVersion programVersion in localization.Programs)
                {
                    bool programIsKnown = false;

                    if (SelectedProgram == null || SelectedProgram.Equals(string.Empty))
                    {
                        if (programVersion.ProgramName.Equals(ProgramName.BelviLixForAutoCAD) || programVersion.ProgramName.Equals(ProgramName.BelviLixForRevit))
                        {
                            programIsKnown = true;
                        }
                    }
                    else if (SelectedProgram.Equals(programVersion.ProgramName))
                    {
                        programIsKnown = true;
                    }

                    if (programIsKnown)
                    {
                        retVal |= VersionMatch(programVersion);
                    }
                }
            }
            else
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Get product guids from Registry
        /// </summary>
        private IList<string> GetGuidSubKeyList(string key)
        {
            IList<string> result = new List<string>();

            RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(key);
            foreach (string subKeyitem in uninstallKey.GetSubKeyNames())
            {
                string subKey = subKeyitem.ToUpper();
                // A braced GUID has 38 characters (32 hex digits, four hyphens, two braces); only
                // the length and the braces are checked, not the digits.
                if (subKey.Length == 38 && subKey.StartsWith("{") && subKey.EndsWith("}"))
                {
                    result.Add(subKey);
                }
            }
            uninstallKey.Close();

            return result;
        }

        /// <summary>
        /// Returns the first Replaces entry, in list order, that is installed, or an empty string
        /// when none is; the caller tests for empty.
        /// </summary>
        string CheckReplacements(IList<string> installed, InstallPack plugin)
        {
            foreach (string replaces in plugin.Replaces)
            {
                if (installed.Contains(replaces))
                {
                    return replaces;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// A null pack list counts as empty, and a null Disciplines property is replaced by an
        /// empty list as a side effect. An empty pack list matches only when the user's disciplines
        /// equal Utility.AllDisciplines as sorted sequences, so a duplicate or a missing item
        /// fails. A non-empty list matches when any entry is in Disciplines, compared
        /// case-sensitively.
        /// </summary>
        bool DisciplineMatch(IList<string> list)
        {
            bool retVal = false;

            if (list == null)
            {
                list = new List<string>();
            }
            if (Disciplines == null)
            {
                Disciplines = new List<string>();
            }

            if (list.Count == 0)
            {

                // if file has no disciplines assigned, then it should be available for all the users.
                IList<string> independentOfDisciplines = Utility.AllDisciplines();

                // Example: with all disciplines being X and Y, a user with Y and X matches, while
                // a user with only X does not.
                if (Disciplines.OrderBy(t => t).SequenceEqual(independentOfDisciplines.OrderBy(t => t)))
                {
                    // if the user has selected all disciplines, then show what is all available
                    retVal = true;
                }
                else
                {
                    // otherwise hide it
                    retVal = false;
                }
            }
            else
            {
                foreach (string discipline in list)
                {
                    if (Disciplines.Contains(discipline))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Checks whether the version string is matching with the version of the site rule.
        /// </summary>
        bool VersionMatch(ProgramVersion version)
        {
            // Parses SelectedProgramVersion into major and minor numbers: 2011.05 gives 2011 and
            // 5, and 2012 gives 2012 and 0. A missing version leaves major at 0 and returns false.
            // The minimum bound passes when it is empty, when its major is lower, or when the
            // majors match and its minor is not higher; an undotted minimum compares majors only.
            // Only a dotted maximum is enforced; an undotted maximum is ignored.
            bool retVal = false;
            int majorVersion = 0, minorVersion = 0;

            string stringMajorVersion, stringMinorVersion;

            if (SelectedProgramVersion != null && !SelectedProgramVersion.Equals(string.Empty))
            {
                //The autocad version shall be something like "2011" or "2012".
                // The revit version shall be something like "2011.01", "2011.02" or "2012" (2012 is included to support Revit 2012 updates).
                if (SelectedProgramVersion.Contains("."))
                {
                    // This is Revit and the version shall be something like "2011.05"
                    int index = SelectedProgramVersion.IndexOf(".");
                    stringMinorVersion = SelectedProgramVersion.Substring(index + 1);
                    stringMajorVersion = SelectedProgramVersion.Substring(0, index);
                    // int.Parse throws FormatException on non-numeric parts, and that exception is
                    // not caught anywhere in this class.
                    majorVersion = int.Parse(stringMajorVersion);
                    minorVersion = int.Parse(stringMinorVersion);
                }
                else
                {
                    majorVersion = int.Parse(SelectedProgramVersion);
                }
            }
            if (majorVersion == 0) // No valid version to compare against was found. Don't show it.
            {
                return false;
            }

            if (version.ProgramMinVersion == null || version.ProgramMinVersion.Equals(string.Empty))
            {
                retVal = true;
            }
            else
            {

                if (version.ProgramMinVersion.Contains("."))
                {

                    // This is Revit and the version shall be something like "2011.05"
                    int index = version.ProgramMinVersion.IndexOf(".");
                    stringMinorVersion = version.ProgramMinVersion.Substring(index + 1);
                    stringMajorVersion = version.ProgramMinVersion.Substring(0, index);

                    int numMajor = int.Parse(stringMajorVersion);
                    int numMinor = int.Parse(stringMinorVersion);

                    // Example: a minimum of 2011.03 with selected 2011.05 passes since 3 <= 5;
                    // with selected 2012 (minor 0), a minimum of 2012.01 fails since 1 > 0.
                    if (numMajor == majorVersion && numMinor <= minorVersion)
                    {
                        retVal = true;
                    }
                    else if (numMajor < majorVersion)
                    {
                        retVal = true;
                    }
                }
                else if (int.Parse(version.ProgramMinVersion) <= majorVersion)
                {
                    retVal = true;
                }
            }

            if (version.ProgramMaxVersion != null)
            {
                if (version.ProgramMaxVersion.Contains("."))
                {

                    // This is Revit and the version shall be something like "2011.05"
                    int index = version.ProgramMaxVersion.IndexOf(".");
                    stringMinorVersion = version.ProgramMaxVersion.Substring(index + 1);
                    stringMajorVersion = version.ProgramMaxVersion.Substring(0, index);

                    int numMajor = int.Parse(stringMajorVersion);
                    int numMinor = int.Parse(stringMinorVersion);

                    // Example: a maximum of 2011.04 with selected 2011.05 fails since 4 < 5, and a
                    // maximum of 2010.09 fails any 2011 selection; equal versions pass.
                    if (numMajor == majorVersion && numMinor < minorVersion)
                    {
                        retVal = false;
                    }
                    else if (numMajor < majorVersion)
                    {
                        retVal = false;
                    }
                }
            }
            return retVal;
        }
    }
}
