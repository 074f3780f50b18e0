/*
 * Shared helpers built on the MagiCom singleton. They cover a readiness check for the active
 * BelviLix drawing, a fixed map from QPD class names to part type defines, and loading of the
 * systems listed under a project node. They also format 3D points and vectors as space-separated
 * invariant-culture text for request XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorviLixNet;
using System.Windows.Media.Media3D;
using System.Globalization;
using Welvidor.GlobalEntities;

namespace Welvidor.PluginService
{
    public static class MagiComCommonUtils
    {
        public static int GetVersion()
        {
            return MagiCom.GetInstance().GetVersion();
        }

        /// <summary>
        /// BelviLix is loaded and the used version is later or the same as versionNumber.
        /// </summary>
        /// <param name="_VersionNumber">BelviLix minimum version</param>
        /// <returns>true - BelviLix is loaded and its version is the same as versionNumber or later</returns>
        public static bool IsBelviLixLoaded(int _VersionNumber = 0)
        {
            // Cheapest checks come first: the loaded flag, then the version, but only when a
            // minimum above 0 is given. A minimum of 0 skips the version test. GetInstance itself
            // throws when no COM object can be obtained.
            if (!MagiCom.GetInstance().IsLoaded()) return false;
            if (_VersionNumber > 0 && MagiCom.GetInstance().GetVersion() < _VersionNumber) return false;

            try
            {
                //When BelviLix drawing is saved, variable "/dwg/epjfilename" contains its name.
                //When BelviLix drawing isn't saved and terminal is asked this variable, BelviLix will be loaded.
                //It takes time so this call has to be made as late as possible.
                if (string.IsNullOrEmpty(MagiComAttributeUtils.GetPartAttribute<string>("", "/dwg/epjfilename", ""))) return false;
            }
            catch (System.Exception)
            {
                // Any failure of the attribute read, including a COM error raised by MagiCom,
                // becomes a CustomException with a user-facing message. The original exception is
                // not attached.
                throw new CustomException("Failed read BelviLix project. Please make sure that BelviLix drawing is the active window in AutoCAD");
            }
            return true;
        }

        public static bool IsRealAcadHandle(string PartHandle)
        {
            // A handle that is null, empty, only whitespace or "0" does not count as a real
            // drawing handle.
            return !String.IsNullOrWhiteSpace(PartHandle) && PartHandle != "0";
        }

        public static string GetTypeDefineByQPDClassName(string qpd_class_name)
        {
            // Seven class names map to EWAPART_ defines, the same pairs CreateAirTerminalDevice
            // documents. Any other name, including null, falls to default and throws
            // ArgumentException.
            switch (qpd_class_name)
            {
                case "hZoneValveType": return "EWAPART_ZONEVALVE";
                case "hStopValveType": return "EWAPART_STOPVALVE";

                // Air Devices
                case "dSupplyType": return "EWAPART_SUPPLY";
                case "dExtractType": return "EWAPART_EXTRACT";
                case "dOutdoorType": return "EWAPART_OUTDOOR";
                case "dExhaustType": return "EWAPART_EXHAUST";
                case "dSilencerType": return "EWAPART_SILENCER";
                default: throw new ArgumentException("GetTypeDefineByQPDClassName: Unhandled qpd class " + qpd_class_name);
            }
        }

        public static List<BelviLixSystem> GetSystems(string SystemName)
        {
            // -1 is passed as the third argument of the count query, and a returned -1 is taken to
            // mean the system node name is wrong.
            int nSystemsCount = MagiComAttributeUtils.GetPartAttribute<int>("", "Count(/Project/" + SystemName + "/System)", -1);
            if (nSystemsCount == -1) throw new ArgumentException("Wrong system name \"" + SystemName + "\"");
            List<BelviLixSystem> systems = new List<BelviLixSystem>();
            // Entries are read by zero-based index with four attribute calls each. For example, a
            // count of 2 with SystemName X reads /Project/X/System[0]/ID through
            // /Project/X/System[1]/UserCode, with Type/ID read as an int and cast to
            // EWA_SystemType.
            for (int i = 0; i < nSystemsCount; i++)
                systems.Add(new BelviLixSystem(
                    MagiComAttributeUtils.GetPartAttribute<string>("", "/Project/" + SystemName + "/System[" + i + "]/ID"),
                    MagiComAttributeUtils.GetPartAttribute<string>("", "/Project/" + SystemName + "/System[" + i + "]/Name"),
                    (MagiDefines.EWA_SystemType)MagiComAttributeUtils.GetPartAttribute<int>("", "/Project/" + SystemName + "/System[" + i + "]/Type/ID"),
                    MagiComAttributeUtils.GetPartAttribute<string>("", "/Project/" + SystemName + "/System[" + i + "]/UserCode")
                ));
            return systems;
        }

        public static List<BelviLixSystem> GetBelviLixSystems(string systemName, Func<BelviLixSystem, bool> predicate)
        {
            var systems = GetSystems(systemName);
            // Loads the whole list first, then filters it in memory with the predicate.
            return systems.Where(predicate).ToList();
        }

        /// <summary>
        /// Writes X, Y and Z in invariant culture, separated by single spaces; for example,
        /// Point3D(1.5, 2, -3) gives "1.5 2 -3". Any other IFormattable type gives an empty string.
        /// </summary>
        public static String POrVTostring<T>(T pointOrVector) where T : IFormattable         // DO NOT USE .ToString() here - use CultureInvariant.
        {
            String ret = "";
            if (pointOrVector is Point3D)
            {
                // The cast goes through IFormattable because a generic T cannot be cast straight
                // to a struct type.
                var point = (Point3D)(IFormattable)pointOrVector;
                ret = point.X.ToString(CultureInfo.InvariantCulture);
                ret += " ";
                ret += point.Y.ToString(CultureInfo.InvariantCulture);
                ret += " ";
                ret += point.Z.ToString(CultureInfo.InvariantCulture);
            }
            else if (pointOrVector is Vector3D)
            {
                var vector = (Vector3D)(IFormattable)pointOrVector;
                ret = vector.X.ToString(CultureInfo.InvariantCulture);
                ret += " ";
                ret += vector.Y.ToString(CultureInfo.InvariantCulture);
                ret += " ";
                ret += vector.Z.ToString(CultureInfo.InvariantCulture);
            }
            return ret;
        }
    }
}
