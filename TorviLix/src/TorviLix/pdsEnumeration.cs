/*
 * Declares discipline, process and geometry format identifiers for the TorviLix namespace.
 */
namespace TorviLix
{
    public enum geometryFormatId
    {
        // ids in this list should be synchronized with server-side geometryFormats id list       
        gmfDxf = 0,
    };

    public enum disciplineId
    {
        /// <summary>
        /// Disciplines after none are powers of two, so several can be combined in one value, e.g.
        /// piping | electrical is 10.
        /// </summary>
        dl_none = 0,
        dl_ventilation = 1,
        dl_piping = 2,
        dl_sewerage = 4,
        dl_electrical = 8,
        dl_tele_data = 16,
        dl_building_automation = 32,
        dl_cable_route = 64,
        dl_accessories = 128,
    };

    public enum processId
    {
        processNone = 0,
        processVentilation = 10,
        processVentilation_overPressure = 11,
        processVentilation_underPressure = 12,
        processHeating = 20,
        processCooling = 30,
    };
}
