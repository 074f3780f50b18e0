/*
 * Defines the discipline names that UpdateCompare compares, exactly and case-sensitively, with
 * each remote file's discipline list. Utility.AllDisciplines returns all ten, in the order
 * declared here.
 */
namespace BelviLix.PluginManager.PluginManagerLib.Constants
{
    /**
     * \brief Contains constant definitions for Plugin Manager Disciplines
     */
    public static class Discipline
    {
        public const string Ventilation = "Ventilation";
        public const string HeatingAndPiping = "HeatingAndPiping";
        public const string Sprinklers = "Sprinklers";
        public const string Sewerage = "Sewerage";
        public const string Electrical = "Electrical";
        public const string TeleData = "TeleData";
        public const string BuildingAutomation = "BuildingAutomation";
        public const string Room = "Room";
        public const string SystemDesigner = "SystemDesigner";
        public const string CircuitDesigner = "CircuitDesigner";
    }
}
