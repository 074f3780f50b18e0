/*
 * Short host program codes matched against ProgramVersion.ProgramName entries.
 */
namespace BelviLix.PluginManager.PluginManagerLib.Constants
{
    public class ProgramName
    {
        public const string BelviLixForAutoCAD = "mcaca";
        public const string BelviLixForRevit = "mcrev";
    }
}
