namespace BelviLix.PluginManager.PluginManagerLib.Constants
{
    /**
     * \brief Contains Constant Definition for CPU Architecture
     */
    public static class CpuArchitecture
    {
        public const string X64 = "64-bit";
        public const string X86 = "32-bit";
    }
}
