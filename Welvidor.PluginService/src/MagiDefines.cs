/*
 * Holds numeric codes for system and subsystem types, plus constants for a system ID and code and
 * name lengths.
 */
namespace Welvidor.PluginService
{
    public static class MagiDefines
    {
        public enum EWA_SystemType
        {
            EWA_SUBSYSTEMTYPE_OUTDOOR = 3,
            EWA_SUBSYSTEMTYPE_SUPPLY = 0,
            EWA_SUBSYSTEMTYPE_EXTRACT = 1,
            EWA_SUBSYSTEMTYPE_EXHAUST = 2,
            EWA_SYSTEMTYPE_HEAT = 20,
            EWA_SYSTEMTYPE_HEAT_RETURN = 21,
            EWA_SYSTEMTYPE_WATER = 30,
            EWA_SYSTEMTYPE_WATER_WARM = 31,
            EWA_SYSTEMTYPE_WATER_RETURN = 32,
            EWA_SYSTEMTYPE_SEWER = 40,
            EWA_SYSTEMTYPE_PIPING = 50,
            EWA_SYSTEMTYPE_SPRINKLER = 60,
            EWA_SYSTEMTYPE_GAS = 80,
            EWA_SYSTEMTYPE_OTHERS = 70,
            /// <summary>
            /// This shares 0 with EWA_SUBSYSTEMTYPE_SUPPLY, and UNDERPRESSURE shares 1 with
            /// EXTRACT, so converting 0 or 1 back to this enum cannot tell the pairs apart.
            /// </summary>
            EWA_SYSTEMTYPE_OVERPRESSURE = 0,
            EWA_SYSTEMTYPE_UNDERPRESSURE = 1,
        };

        public const int EWA_SYSTEMID_OTHERS = 11;
        public const int EWA_SYSTEM_CODELEN = 8;
        public const int EWA_SYSTEM_NAMELEN = 30;
    }
}
