/*
 * Holds a program name together with minimum and maximum version strings. The class only stores
 * these values and does not compare or validate them.
 */
namespace BelviLix.PluginManager.PluginManagerLib
{
    public class ProgramVersion
    {
        private string programName;

        public string ProgramName
        {
            set { programName = value; }
            get { return programName; }
        }

        private string programMinVersion;

        public string ProgramMinVersion
        {
            set { programMinVersion = value; }
            get { return programMinVersion; }
        }

        private string programMaxVersion;

        public string ProgramMaxVersion
        {
            set { programMaxVersion = value; }
            get { return programMaxVersion; }
        }
    }
}
